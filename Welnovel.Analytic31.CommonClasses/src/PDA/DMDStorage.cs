/*
 * Keeps every loaded library in one observable list and moves them to and from gzip-compressed
 * files ending in LibExt. Each file holds one DMDLibrary record. Load reads every such file in a
 * folder, and Save rewrites only libraries flagged IsChanged. CreateNewLibrary and DeleteLibrary
 * add and remove library files. Find searches each library marked IsUse. Save records its last
 * failure in LastException, which CreateNewLibrary clears before saving and checks after.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public class DMDStorage
    {
        public const string LibExt = ".mlib";

        public ObservableCollection<DMDLibrary> Libraries { get; private set; }

        public int ActiveCount { get { return Libraries.Count(a => a.IsUse); } }

        public int Count { get { return Libraries.Count; } }

        public DMDStorage()
        {
            Libraries = new ObservableCollection<DMDLibrary>();
        }

        /// <summary>
        /// Returns false only when the folder is missing. Files that throw are logged and skipped,
        /// and files that parse to null are skipped without a log. Loaded libraries are added to
        /// the existing list, not replacing it.
        /// </summary>
        public bool Load(string libraryFolderPath)
        {
            if (!Directory.Exists(libraryFolderPath)) return false;

            foreach (var file in Directory.EnumerateFiles(libraryFolderPath, "*" + LibExt))
            {
                DMDLibrary library;
                try
                {
                    library = LoadFromFile(file);
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex, false);
                    library = null;
                }
                if (library == null) continue;

                library.FileName = file;
                library.IsUse = true;
                Libraries.Add(library);
            }

            return true;
        }

        public void Save()
        {
            // Each library is serialized into memory first, and only then is its old file deleted
            // and the compressed bytes written.
            foreach (var a in Libraries.Where(a => a.IsChanged))
            {
                using (var ms = new MemoryStream())
                {
                    a.Save(ms);
                    try
                    {
                        ms.Position = 0;
                        var fn = a.FileName;

                        if (File.Exists(fn))
                            File.Delete(fn);
                        using (Utils.TryImpersonate())
                        {
                            using (var fs = new FileStream(fn, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                            using (var cs = new GZipStream(fs, CompressionMode.Compress))
                            {
                                cs.Write(ms.ToArray());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Setting the flag again makes the next Save retry this library. The
                        // exception is logged and kept in LastException.
                        a.IsChanged = true;
                        LastException = ex;
                        StaticLog.Log(ex, false);
                    }
                }
            }
        }

        /// <summary>
        /// Decompresses the whole file into memory before parsing. Returns null if the content does
        /// not parse.
        /// </summary>
        public DMDLibrary LoadFromFile(string file)
        {
            var fileInfo = new FileInfo(file);
            // файл с библиотекой может быть существовать, но длиной 0,
            // тогда нужно сгенерировать библиотеку заново.
            if (fileInfo.Length == 0)
                return new DMDLibrary();

            using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var cs = new GZipStream(fs, CompressionMode.Decompress))
            {
                var ms = new MemoryStream();
                cs.CopyTo(ms);
                ms.Position = 0;
                return DMDLibrary.Load(ms);
            }
        }

        public string LastNewFileName { get; private set; }

        public Exception LastException { get; private set; }

        /// <summary>
        /// The name is used unchanged in the path. A zero-length file with that name is not treated
        /// as existing and is written over.
        /// </summary>
        public NewLibraryResult CreateNewLibrary(string libraryFolderPath, string name)
        {
            try
            {
                var fileName = Path.Combine(libraryFolderPath, name + LibExt);

                LastNewFileName = fileName;
                if (File.Exists(fileName) && new FileInfo(fileName).Length != 0)
                {
                    return NewLibraryResult.FileAlreadyExists;
                }

                // If a library with this name is already listed, no entry is added; the result
                // then depends only on saving the libraries already marked changed.
                if (Libraries.FirstOrDefault(a => a.Name == name) == null)
                    Libraries.Add(new DMDLibrary { FileName = fileName, Name = name, IsUse = true, IsChanged = true });

                // Reset so that only failures from this Save are reported. Save also writes any
                // other changed libraries.
                LastException = null;
                Save();
                if (LastException != null)
                    return NewLibraryResult.Error;

                return NewLibraryResult.Ok;
            }
            catch (Exception ex)
            {
                LastException = ex;
                return NewLibraryResult.Error;
            }
        }

        /// <summary>
        /// The query vector is built once and shared. Matches come back grouped by library, in list
        /// order.
        /// </summary>
        public List<DMDFoundResult> Find(IEnumerable<double> spectrY, IEnumerable<double> spectrX, double overlap)
        {
            var original = new Vector(spectrY, spectrX);

            var foundResults = new List<DMDFoundResult>();
            foreach (var library in Libraries.Where(a => a.IsUse))
            {
                var res = library.Find(original, overlap);
                if (res != null)
                    foundResults.AddRange(res);
            }

            return foundResults;
        }

        public bool Have(string libraryName)
        {
            return Libraries.Any(a => a.Name == libraryName);
        }

        public void RemoveFromLibrary(DMDFoundResult foundResult)
        {
            // The save goes through the shared DMD.DmdStorage.
            foundResult.Library.Remove(foundResult.Peak);
            DMD.DmdStorage.Save();
        }

        public void DeleteLibrary(DMDLibrary library)
        {
            try
            {
                // The list entry is removed only if deleting the file did not throw. A null
                // FileName makes File.Delete throw, so that entry stays in the list and the error
                // is logged.
                File.Delete(library.FileName);
                Libraries.Remove(library);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }

        }
    }
}
