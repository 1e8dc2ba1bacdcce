/*
 * Returns root paths, such as E:\, of removable drives that report ready at the time of the call;
 * a removable drive with no media inserted is skipped.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
    public static class RemovableMediaHelper
    {
        public static List<string> GetRemovableMediaPaths()
        {
            var results = new List<string>();
            var drives = DriveInfo.GetDrives();

            foreach (var drive in drives) 
            {
                if (drive.DriveType == DriveType.Removable && drive.IsReady)
                {
                    results.Add(drive.RootDirectory.FullName);
                }
            }

            return results.Distinct().ToList();
        }
    }
}
