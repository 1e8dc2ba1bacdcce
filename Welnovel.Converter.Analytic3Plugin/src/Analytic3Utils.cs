using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Analytic3Plugin.DataClasses;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic3Plugin
{
    /// <summary>
    /// Системные утилиты.
    /// <remarks>
    /// Статические члены класса позволяют выполнять действия системного характера по работе с данными, передаваемыми в качестве параметров.
    /// </remarks>
    /// </summary>
    internal static class Analytic3Utils
    {
        /// <summary>
        /// The path itself when no file stands there, else the first free "name (n).ext" beside it.
        /// </summary>
        public static string ToUniqueFileName(this string path)
        {
            var result = path;
            for (var i = 1; System.IO.File.Exists(result); i++)
                result = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path) ?? "",
                    string.Format("{0} ({1}){2}", System.IO.Path.GetFileNameWithoutExtension(path), i, System.IO.Path.GetExtension(path)));
            return result;
        }
    }
}
