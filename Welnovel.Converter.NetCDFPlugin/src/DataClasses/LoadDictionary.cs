/*
 * Keeps process-wide static state, a channel id and a string-to-string component map, which Clear
 * resets together.
 */
using System.Collections.Generic;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    public static class LoadDictionary
    {
        public static string ChannelId
        {
            get;
            set;
        }

        public static void Clear()
        {
            ChannelId = null;
            Components.Clear();
        }

        public static Dictionary<string, string> Components = new Dictionary<string, string>();
    }
}
