/*
 * Converts ChromatogramBuffers to and from XML text with XmlSerializer and reads it from the
 * clipboard. Every failure is swallowed: Serialize returns an empty string, and Deserialize and
 * FromClipboard return an empty list. Callers therefore cannot tell "nothing there" from an error.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Welnovel.Converter.CommonTypes
{
    public static class ChromatogramsBufferSerializer
    {
        public static string Serialize(this ChromatogramBuffers buffers)
        {
            try
            {
                var xml = new XmlSerializer(typeof (ChromatogramBuffers));
                var sw = new StringWriter();
                xml.Serialize(sw, buffers);
                return sw.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
            
        }

        public static ChromatogramBuffers Deserialize(string source)
        {
            try
            {
                var xml = new XmlSerializer(typeof (ChromatogramBuffers));
                var sw = new StringReader(source);
                return (ChromatogramBuffers)xml.Deserialize(sw);
            }
            catch
            {
                return new ChromatogramBuffers();
            }
        }

        public static ChromatogramBuffers FromClipboard()
        {
            try
            {
                // Clipboard access can throw, for example while another process holds the
                // clipboard. Such errors fall through to the empty result below.
                return System.Windows.Clipboard.ContainsText() ? Deserialize(System.Windows.Clipboard.GetText()) : new ChromatogramBuffers();
            }
            catch {}
            return new ChromatogramBuffers();
        }
    }
}
