using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Welnovel.Logger.Helpers
{
    /// <summary>
    /// A static helper class to convert an extension ContentType-header value
    /// </summary>
    internal static class Extension2ContentType
    {
        /// <summary>
        /// The display ContentType for the extension
        /// </summary>
        /// <remarks>
        /// The values are referenced from RFC 2045, 2046
        /// </remarks>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "The need for static constructor due to large load in the initialization of the dictionary")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Canonical file extensions")]
        private static readonly Dictionary<string, string> Dictionary = new Dictionary<string, string>
        {
            { ".txt",   "text/plain"    },
            { ".csv",   "text/plain"    },
            { ".tab",   "text/plain"    },
            { ".htm",   "text/html"     },
            { ".html",  "text/html"     },
            { ".xml",   "text/xml"      },
            { ".rtf",   "text/richtext" },
            { ".doc",   "text/richtext" },
            { ".rels",    "application/vnd.openxmlformats-package.relationships+xml" },
            { ".psmdcp",  "application/vnd.openxmlformats-package.core-properties+xml" },
            { ".psdsor",  "application/vnd.openxmlformats-package.digital-signature-origin" },
            { ".psdsxs",  "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml" }
        };
        /// <summary>
        /// Returns the content of the ContentType MIME for specified file
        /// </summary>
        /// <param name="fileExtension">The file extension with a dot</param>
        /// <returns>ContentType-value for RFC-2045/2046</returns>
        public static string Convert(string fileExtension)
        {
            string result;
            // A null extension is looked up as empty. Lookup is case-sensitive, so ".TXT" falls
            // back to the generic binary type.
            return !Dictionary.TryGetValue(fileExtension ?? string.Empty, out result)
                ? "application/octet-stream"
                : result;
        }
    }
}
