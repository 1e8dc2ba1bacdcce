using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace Welnovel.Chromatogram.Manager.Helpers
{
    /// <summary>Доступ к частям пакета по имени потока</summary>
    public static class PackageExtension
    {
        /// <summary>Имена потоков пакета: адреса частей без ведущего "/"</summary>
        public static IEnumerable<string> GetStreamNames(this Package package)
        {
            // "/data%20x" becomes "data x". The result is the same form of name that GetUri
            // accepts.
            return package.GetParts().Select(part => Uri.UnescapeDataString(part.Uri.OriginalString).TrimStart('/')).ToArray();
        }

        public static Stream GetStream(this Package package, string name)
        {
            return package.GetPart(GetUri(name)).GetStream();
        }

        public static Stream CreateStream(this Package package, string name)
        {
            // Package.CreatePart throws when a part with this name already exists.
            return package.CreatePart(GetUri(name), System.Net.Mime.MediaTypeNames.Application.Octet).GetStream();
        }

        public static void DeleteStream(this Package package, string name)
        {
            package.DeletePart(GetUri(name));
        }

        private static Uri GetUri(string name)
        {
            // The name must be relative. CreatePartUri adds the leading "/" and escapes the name.
            return PackUriHelper.CreatePartUri(new Uri(name, UriKind.Relative));
        }
    }
}
