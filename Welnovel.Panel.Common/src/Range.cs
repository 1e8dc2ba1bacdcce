/*
 * Serializable pair of double bounds; ProgInfo holds up to three of them, and the serializer
 * writes each one as "min, max".
 */
using System;
using System.Windows;
using System.Security.Permissions;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// Структура диапазонов 
    /// Параметры десерелиализации 
    /// </summary>
    [Serializable]
    public class Range
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }
}
