/*
 * Converts an AS2MMethod to and from Base64 text through its Save and Load stream methods.
 */
using Welnovel.Panel.Periphery.ASCommon;
using System.IO;

namespace Welnovel.Panel.Periphery.AS2M
{
    public static class Helper
    {
        public static string ToBase64String(this AS2MMethod method)
        {
            using (var stream = new MemoryStream())
            {
                method.Save(stream);
                stream.Position = 0;
                return System.Convert.ToBase64String(stream.ToArray());
            }
        }

        public static AS2MMethod FromBase64String(this string value)
        {
            try
            {
                using (var stream = new MemoryStream(System.Convert.FromBase64String(value)))
                {
                    var meth = new AS2MMethod();
                    meth.Load(stream);
                    return meth;
                }
            }
            catch
            {
                // Any failure, including null or malformed Base64 or a failing Load, yields a new
                // default method, so callers cannot tell a bad string from an empty method.
                return new AS2MMethod();
            }
        }
    }
}
