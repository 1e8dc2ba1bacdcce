/*
 * Gives a file a timestamped name by rewriting only the name part of its path. DecodeName splits
 * any trailing "yyyy-MM-dd HH-mm-ss" stamp off a name. BuildNewMethodName stamps the name with the
 * current local time. DalreLiaMethodName.ToString joins the two parts again with "@".
 */
using System;
using System.Globalization;
using System.IO;

namespace Welnovel.Analytic31.CommonClasses
{
    public static class DalreLia
    {
        public static string BuildNewMethodNameFromFilePath(string filePath)
        {
            var dirName = Path.GetDirectoryName(filePath);
            var name = Path.GetFileNameWithoutExtension(filePath);
            var extension = Path.GetExtension(filePath);
            // The directory and extension are kept, so only the name between them gains the new
            // stamp.
            return Path.Combine(dirName, BuildNewMethodName(name) + extension);
        }

        private static string BuildNewMethodName(string startName)
        {
            var dalreLiaMethodName = DecodeName(startName);
            dalreLiaMethodName.DateTime = DateTime.Now;
            return dalreLiaMethodName.ToString();
        }

        public static DalreLiaMethodName DecodeName(string name)
        {
            var dalreLiaMethodName = new DalreLiaMethodName();
            dalreLiaMethodName.OriginalName = name;
            // length is the index where a trailing stamp would begin. Below 2 there is no room for
            // a name character plus a separator, so the name is kept whole with no DateTime. For a
            // 23-character name, length is 4: characters 4 onward are parsed, and characters 0–2
            // become OriginalName, dropping the separator at index 3 whatever it is.
            var length = name.Length - DalreLiaMethodName.SampleAddsFormat.Length;
            if (length < 2)
                return dalreLiaMethodName;

            DateTime date;
            if (DateTime.TryParseExact(name.Substring(length), DalreLiaMethodName.SampleAddsFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                dalreLiaMethodName.DateTime = date;
                dalreLiaMethodName.OriginalName = name.Substring(0, length - 1);
            }
            return dalreLiaMethodName;
        }

    }

    public class DalreLiaMethodName
    {
        public const string SampleAddsFormat = "yyyy-MM-dd HH-mm-ss";
        public string OriginalName { get; set; }
        public DateTime? DateTime { get; set; }
        public override string ToString()
        {
            // Without a date, the result is OriginalName unchanged.
            return (DateTime == null) ? OriginalName : (OriginalName + "@" + DateTime.Value.ToString(SampleAddsFormat, CultureInfo.InvariantCulture));
        }
    }
}
