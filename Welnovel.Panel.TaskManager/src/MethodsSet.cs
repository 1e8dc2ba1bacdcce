/*
 * Holds the newest and the previous calibration result paths.
 */
using System;

namespace Welnovel.Panel.TaskManager
{
    [Serializable]
    public class MethodsSet
    {
        public string CurrentMethod { get; set; }
        public string PreviousMethod { get; set; }
    }
}
