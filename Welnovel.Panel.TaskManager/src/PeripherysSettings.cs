/*
 * Serializable string-to-string map used for peripheral settings.
 */
using System;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.TaskManager
{
    [Serializable]
    public class PeripherysSettings : SerializableDictionary<string, string> { }
}
