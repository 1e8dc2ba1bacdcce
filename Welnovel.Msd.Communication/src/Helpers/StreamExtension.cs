/*
 * Reads bytes from a stream up to a stop character or the end of the stream and decodes them as
 * UTF-8.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Helpers
{
    /// <summary>
    /// <see cref="Stream"/>扩展类
    /// </summary>
    public static class StreamExtension
    {
        /// <summary>
        /// 读取字符串
        /// </summary>
        /// <param name="stream">流</param>
        /// <param name="stop">停止符</param>
        /// <returns>读取好的字符串</returns>
        public static string ReadString(this Stream stream, char stop = '\0')
        {
            var buffer = new List<byte>();
            int code;
            while ((code = stream.ReadByte()) != -1)
            {
                // The stop byte is consumed but not kept. Because each byte is compared with the
                // stop character's code, only stop characters below 256 can match.
                if (code == stop) break;
                buffer.Add((byte)code);
            }
            return Encoding.UTF8.GetString(buffer.ToArray());
        }
    }
}
