/*
 * Extension helpers for the PDA types: turning chromatogram points into Points, finding an owner
 * of a given type, filling in record headers, writing and reading Points, and making file names
 * usable.
 */
using System.IO;
using System.Linq;
using System.Windows;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public static class DMDLibraryHelper
    {
        public static Point ToPoint(this TimeResponse timeResponse)
        {
            return new Point
                {
                    X = timeResponse.Time,
                    Y = timeResponse.Response,
                };
        }

        /// <summary>
        /// Walks up Owner links until an object's exact runtime type equals T, so subclasses of T
        /// do not match. Returns default(T) when the chain ends or reaches an owner that is not
        /// IOwned.
        /// </summary>
        public static T Get<T>(this IOwned owned)
        {
            if (owned == null) return default(T);
            if (owned.GetType() == typeof(T))
                return (T)owned;

            return Get<T>(owned.Owner as IOwned);
        }

        public static void WriteMetadata(this Stream stream, long position, int size, int fixedSize)
        {
            var p = stream.Position;
            // The position must be where the two placeholder ints were written. Restoring the old
            // position lets writing carry on after the record.
            stream.Position = position;
            stream.WriteInt(size);
            stream.WriteInt(fixedSize);
            stream.Position = p;
        }

        public static int WritePoint(this Stream stream, Point point)
        {
            // Returns the bytes written so record writers can add it to their size.
            return stream.WriteDouble(point.X) + stream.WriteDouble(point.Y);
        }

        public static Point ReadPoint(this Stream stream)
        {
            // Arguments are evaluated left to right, so X is read before Y, the same order
            // WritePoint uses.
            return new Point(stream.ReadDouble(), stream.ReadDouble());
        }

        /// <summary>
        /// Filled from Path.GetInvalidFileNameChars on first use.
        /// </summary>
        static char[] invalidChars;

        private static bool IsInvalidFileNameChar(this char chr)
        {
            if (invalidChars == null)
                invalidChars = Path.GetInvalidFileNameChars();

            return invalidChars.Any(val => chr == val);
        }

        /// <summary>
        /// Replaces each invalid character with one "-", so the length stays the same; for example,
        /// "a/b" becomes "a-b". Null and empty strings are returned unchanged.
        /// </summary>
        public static string MakeFileNameValid(this string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            var validName = string.Empty;

            for (int i = 0; i < fileName.Length; i++)
            {
                if (IsInvalidFileNameChar(fileName[i]) == false)
                {
                    validName += fileName[i];
                }
                else
                {
                    validName += "-";
                }
            }

            return validName;
        }
    }
}
