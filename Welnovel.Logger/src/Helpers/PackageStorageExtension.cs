/*
 * Extension methods that treat a System.IO.Packaging package as a store of named streams, where
 * each name is turned into a relative part URI. Creating, opening, deleting and listing streams
 * all map onto package parts. ExtractFiles lists the names and copies each part to a file under a
 * folder. AddFiles walks a folder and writes each file into a new part named by its path relative
 * to that folder.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace Welnovel.Logger.Helpers
{
    public static class PackageStorageExtension
    {
        public static Stream CreateStream(this Package package,
                                          string name,
                                          CompressionOption compression = CompressionOption.Normal,
                                          string contentType = null)
        {
            // With no content type given, it is chosen from the name's extension: "log.txt" gives
            // "text/plain", and an unknown extension gives "application/octet-stream".
            if (contentType == null)
                contentType = Extension2ContentType.Convert(Path.GetExtension(name));
            var uri = PackUriHelper.CreatePartUri(new System.Uri(name, System.UriKind.Relative));
            var part = package.CreatePart(uri, contentType, compression);
            return part == null ? null : part.GetStream();
        }
        public static Stream GetStream(this Package package, string name)
        {
            var uri = PackUriHelper.CreatePartUri(new System.Uri(name, System.UriKind.Relative));
            var part = package.GetPart(uri);
            return part.GetStream();
        }
        public static void DeleteStream(this Package package, string name)
        {
            var uri = PackUriHelper.CreatePartUri(new System.Uri(name, System.UriKind.Relative));
            package.DeletePart(uri);
        }
        public static IEnumerable<string> GetStreamNames(this Package package)
        {
            // Part URIs start with "/" and may be escaped, so each is unescaped and trimmed to
            // match the name CreateStream was given; "/a%20b.txt" becomes "a b.txt".
            return package.GetParts()
                          .Select(part => System.Uri.UnescapeDataString(part.Uri.OriginalString).TrimStart('/'));
        }
        public static void ExtractFiles(this Package package, string path)
        {
            foreach (var name in GetStreamNames(package))
            {
                var filename = Path.Combine(path, name);
                // Creates the sub-folders named in the part path before the file is opened.
                Directory.CreateDirectory(Path.GetDirectoryName(filename) ?? string.Empty);
                using (var fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (var packageStream = GetStream(package, name))
                    packageStream.CopyTo(fileStream);
            }
        }
        public static void AddFiles(this Package package, string path, IEnumerable<string> filenames = null)
        {
            // The trailing separator makes the base URI a folder, so base "C:\logs\" and file
            // "C:\logs\sub\a.txt" give the part name "sub/a.txt".
            path = Path.GetFullPath(path) + "\\";
            var uri = new System.Uri(path);
            // With no list given, every file under path, in all sub-folders, is added.
            foreach (var filename in filenames ?? Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories))
            {
                using (var packageStream = CreateStream(package, uri.MakeRelativeUri(new System.Uri(filename)).OriginalString))
                using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    fileStream.CopyTo(packageStream);
            }
        }
    }
}
