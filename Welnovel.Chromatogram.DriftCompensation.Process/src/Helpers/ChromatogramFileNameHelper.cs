/*
 * Recovers a chromatogram's file path from its Provider string by stripping a leading "file:"
 * prefix and leaving every other value as it is.
 */
using System;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.DriftCompensation.Process.Helpers
{
    /// <summary>
    /// 色谱文件名称帮助器
    /// </summary>
    static public class ChromatogramFileNameHelper
    {
        /// <summary>
        /// 文件前缀
        /// </summary>
        const string FilePrefix = "file:";

        /// <summary>
        /// 获取色谱文件的文件全名
        /// </summary>
        static public string GetChromatogramFileName(this Model.Chromatogram chromatogram)
        {
            return UnPrefix(chromatogram.Provider);
        }

        /// <summary>
        /// 将Prefix文件前缀去掉.
        /// </summary>
        static public string UnPrefix(this string value)
        {
            // Null or empty input comes back unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // The match ignores case, so "FILE:C:\a.dat" yields "C:\a.dat", and a value without
            // the prefix passes through whole.
            if (!value.StartsWith(FilePrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                return value;
            }

            return value.Substring(FilePrefix.Length);
        }
    }
}
