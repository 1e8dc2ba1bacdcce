/*
 * Turns a chromatogram's Provider address into a plain file path by removing a leading "file:"
 * prefix.
 */
using System;
using ChromatogramModel = Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.CdfConverter.Process.Helpers
{
    public static class ChromatogramFileNameHelper
    {
        //前缀：file:
        const string FilePrefix = "file:";

        /// <summary>
        ///     从色谱的地址中获取文件名
        /// </summary>
        /// <param name="chromatogram"></param>
        /// <returns></returns>
        public static string GetChromatogramFileName(this ChromatogramModel.Chromatogram chromatogram)
        {
            // Provider is passed through UnPrefix, so an address without the prefix comes back
            // unchanged.
            return UnPrefix(chromatogram.Provider);
        }

        /// <summary>
        /// 去除前缀
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string UnPrefix(string value)
        {
            // Null or empty input is returned as it is, with no exception.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // The prefix test ignores case, so "FILE:C:\a.chrx" also becomes "C:\a.chrx".
            if (!value.StartsWith(FilePrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                return value;
            }
            return value.Substring(FilePrefix.Length);
        }
    }
}
