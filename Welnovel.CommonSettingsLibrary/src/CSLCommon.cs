/*
 * Gives the folder, under the machine-wide common application data directory, where the library
 * keeps its settings files.
 */
using System;

namespace Welnovel.CommonSettingsLibrary
{
    public static class CSLCommon
    {
        public static string RootFolder
        {
            get
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                return folder + "\\Welnovel\\CommonSettingsLibrary";
            }
        }
    }
}
