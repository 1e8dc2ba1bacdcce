/*
 * Parses a discovery reply into device type, MAC, IP, mask and name, reading each from a fixed
 * byte offset; reading the name needs a stream of at least 56 bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Welnovel.AnalogTransmitter.Helpers
{
    public class Moxa
    {
        private const int TypeOffset = 12;
        private const int MacOffset = 14;

        public String MacAddress
        { get; set; }

        public IPAddress Ip
        { get; set; }

        public IPAddress Mask 
        { get; set; }

        public String Name
        {get; set; }

        public MoxaType Type
        {get; set; }

        public Moxa(Stream stream)
        {
            if (stream == null)
                return;
            
            Deserialize(stream);
        }

        /// <summary>
        /// Chains to the stream constructor with null, which skips parsing, and then defaults Ip to
        /// loopback.
        /// </summary>
        public Moxa() : this(null)
        {
            Ip = IPAddress.Loopback;
        }

        private void Deserialize(Stream stream)
        {
            try
            {
                stream.Position = 0;
                stream.Seek(TypeOffset, SeekOrigin.Begin);
                var buffer = new Byte[1];
                stream.Read(buffer, 0, buffer.Length);
                // Byte 12 is cast straight to MoxaType, so values with no case fall to
                // CreateDevice's default branch.
                Type = (MoxaType)buffer[0];
                
                stream.Seek(MacOffset, SeekOrigin.Begin);
                buffer = new Byte[6];
                stream.Read(buffer, 0, buffer.Length);
                // Bytes 14 to 19 become lowercase colon-separated hex, e.g. 0a:1b:2c:3d:4e:5f.
                MacAddress = String.Join(":", buffer.Select(b => b.ToString("x2")));

                buffer = new Byte[4];
                // The IP and mask follow the MAC directly, at bytes 20 to 23 and 24 to 27.
                stream.Read(buffer, 0, buffer.Length);
                Ip = new IPAddress(buffer);

                stream.Read(buffer, 0, buffer.Length);
                Mask = new IPAddress(buffer);
                
                stream.Seek(56, SeekOrigin.Begin);
                // The name runs from byte 56 up to the first zero byte; in a reply shorter than 56
                // bytes this length is negative, which throws into the catch.
                buffer = new byte[stream.Length - 56];
                stream.Read(buffer, 0, buffer.Length);
                buffer = buffer.TakeWhile(b => b != 0).ToArray();
                Name = Encoding.ASCII.GetString(buffer);
            }
            catch (Exception)
            {
                // Fields read before a failure keep their values; only Name is reset.
                Name = "";
            }
        }
    }
}
