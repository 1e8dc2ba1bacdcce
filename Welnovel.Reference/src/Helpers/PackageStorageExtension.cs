/*
 * Maps file extensions to content types and lets a System.IO.Packaging package be used like a
 * store of named streams. Names are relative paths turned into part URIs. CreateStream picks a
 * content type from the extension when none is given, GetStream opens an existing part, and
 * GetStreamNames reverses the mapping by unescaping each part URI and dropping its leading slash.
 * ExtractFiles and AddFiles build on these to copy every part into a folder tree, or every file of
 * a folder tree into the package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace Welnovel.Reference.Helpers
{

  internal static class Extension2ContentType
  {
    /// <summary>
    /// Lookup is case-sensitive on the extension including its leading dot, so ".TXT" is not found
    /// and falls through to the octet-stream default.
    /// </summary>
    private static readonly Dictionary<string, string> Dictionary = new Dictionary<string, string>
                                                                     {
                                                                        { ".txt", "text/plain" },
                                                                        { ".csv", "text/plain" },
                                                                        { ".tab", "text/plain" },
                                                                        { ".htm", "text/html" },
                                                                        { ".html", "text/html" },
                                                                        { ".xml", "text/xml" },

                                                                        { ".rtf", "text/richtext" },
                                                                        { ".doc", "text/richtext" },

                                                                        // Signature
                                                                        { ".rels", "application/vnd.openxmlformats-package.relationships+xml" },
                                                                        { ".psmdcp", "application/vnd.openxmlformats-package.core-properties+xml" },
                                                                        { ".psdsor", "application/vnd.openxmlformats-package.digital-signature-origin" },
                                                                        { ".psdsxs", "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml" },
                                                                        
                                                                     };

    public static string Convert(string fileExtension)
    {
      string contentType;
      // A null extension is replaced by an empty string because Dictionary.TryGetValue throws on a
      // null key; any extension not listed maps to application/octet-stream.
      return Dictionary.TryGetValue(fileExtension??string.Empty, out contentType) ? contentType : "application/octet-stream";
    }
  }


  public static class PackageStorageExtension
  {   
    public static Stream CreateStream(this Package package, String name, String contentType = null)
    {
      if (contentType == null)
      {
        contentType = Extension2ContentType.Convert(Path.GetExtension(name));
      }
      // CreatePartUri needs a relative URI and yields an absolute part name, e.g. "data/a.txt"
      // becomes "/data/a.txt".
      var partName = PackUriHelper.CreatePartUri(new Uri(name, UriKind.Relative));
      // The package throws if a part with this name already exists, so each name can be created
      // only once per package.
      var part = package.CreatePart(partName, contentType, CompressionOption.Normal);
      return part == null ? null : part.GetStream();
    }

    public static Stream GetStream(this Package package, String name)
    {
      var partName = PackUriHelper.CreatePartUri(new Uri(name, UriKind.Relative));
      // GetPart throws when no part has this name.
      return package.GetPart(partName).GetStream();
    }

    public static IEnumerable<string> GetStreamNames(this Package package)
    { 
      // Unescaping undoes the percent-encoding of part URIs, e.g. "/my%20file.txt" becomes "my
      // file.txt", a name GetStream maps back to the same part.
      return package.GetParts().Select(part => Uri.UnescapeDataString(part.Uri.OriginalString).TrimStart('/'));
    }

    public static void ExtractFiles(this Package package, string path)
    {
      foreach (var name in package.GetStreamNames())
      {
        var fullpath = Path.Combine(path, name);
        // Creates any missing subfolders for names containing slashes, such as "sub/a.txt".
        Directory.CreateDirectory(Path.GetDirectoryName(fullpath) ?? string.Empty);
        // FileMode.Create overwrites an existing file at the same path.
        using (var target = new FileStream(fullpath, FileMode.Create, FileAccess.Write, FileShare.Read))
        using (var zipStream = package.GetStream(name))
        {
          zipStream.CopyTo(target);
        }
      }
    }

    public static void AddFiles(this Package package, string path)
    {
      // The trailing backslash makes the Uri a folder, so relative URIs start inside it: for
      // C:\data and C:\data\sub\x.txt the result is "sub/x.txt" rather than "data/sub/x.txt".
      path = Path.GetFullPath(path) + '\\';
      var contextUri = new Uri(path);
      foreach (var file in Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories))
      {
        var internalFilename = contextUri.MakeRelativeUri(new Uri(file)).OriginalString;
        // The content type comes from the file extension through CreateStream's default, and
        // FileShare.ReadWrite lets files that other processes hold open for writing still be read.
        using (var target = package.CreateStream(internalFilename))
        using (var zipStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
          zipStream.CopyTo(target);
        }
      }
    }
  }
}
