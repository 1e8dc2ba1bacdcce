/*
 * On first use, makes sure a DMDLibrary folder exists under Analytic3DataPath.Root. It then loads
 * the library files in that folder into one shared DMDStorage, all inside Utils.TryImpersonate.
 * CreateNewLibrary places new library files in that same folder.
 */
using System.IO;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public static class DMD
    {
        static DMD()
        {
            DmdStorage = new DMDStorage();
            using (Utils.TryImpersonate())
            {
                LibraryFolderPath = Path.Combine(Analytic3DataPath.Root, "DMDLibrary");
                if (!Directory.Exists(LibraryFolderPath))
                    Directory.CreateDirectory(LibraryFolderPath);

                DmdStorage.Load(LibraryFolderPath);
            }
        }

        public static string LibraryFolderPath { get; private set; }

        public static DMDStorage DmdStorage { get; private set; }

        public static NewLibraryResult CreateNewLibrary(string libraryName)
        {
            return DmdStorage.CreateNewLibrary(LibraryFolderPath, libraryName);
        }
    }
}
