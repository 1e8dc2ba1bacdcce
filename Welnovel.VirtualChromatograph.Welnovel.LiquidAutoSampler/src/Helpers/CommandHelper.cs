/*
 * Builds a command frame: one command byte followed by the optional parameter bytes. The frame
 * comes back either as the string from StreamHelper.ToBase64 or, after passing through that string
 * and StreamHelper.FromBase64, as a byte array.
 */
using System.IO;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Binary Helper
    /// </summary>
    public static class CommandHelper
    {
        /// <summary>
        /// Encode command
        /// </summary>
        /// <param name="command">Command identifier</param>
        /// <param name="parameters">Input parameters</param>
        public static byte[] CommandEncoder(CommandId command, byte[] parameters = null)
        {
            using (var stream = new MemoryStream())
            {
                stream.Position = 0;

                // The explicit cast writes a single byte per command id.
                stream.WriteByte((byte) command);

                // Null parameters produce a one-byte frame.
                if (parameters != null)
                    stream.Write(parameters, 0, parameters.Length);

                // The array returned is the one CommandDecoder rebuilds from the string form, not
                // a direct copy of the stream.
                return CommandDecoder(StreamHelper.ToBase64(stream));
            }
        }

        /// <summary>
        /// Encode command
        /// </summary>
        /// <param name="command">Command identifier</param>
        /// <param name="parameters">Input parameters</param>
        public static string CommandEncoderToString(CommandId command, byte[] parameters = null)
        {
            using (var stream = new MemoryStream())
            {
                stream.Position = 0;
                stream.WriteByte((byte)command);

                if (parameters != null)
                    stream.Write(parameters, 0, parameters.Length);

                return StreamHelper.ToBase64(stream);
            }
        }

        /// <summary>
        /// Decode command
        /// </summary>
        /// <param name="command">Command</param>
        public static byte[] CommandDecoder(string command)
        {
            using (var stream = new MemoryStream())
            {
                StreamHelper.FromBase64(stream, command);

                // The buffer is sized from the stream after FromBase64 has filled it. The stream
                // is rewound before reading so the copy starts at the first byte, whatever
                // position FromBase64 left.
                var result = new byte[stream.Length];
                stream.Position = 0;
                stream.Read(result, 0, result.Length);

                return result;
            }
        }

    }
}
