/*
 * Static helpers for the compiler's files. Bare file names are resolved against the directory of
 * the executing assembly. A compiled program is saved and loaded together with a DebugInfo file
 * that has the same name and the extension "base". A byte array can also be framed with a length
 * and an XOR checksum, or written out as a C array text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public static class Common
    {
        static Common()
        {
            // The path of the executing assembly is read once, when the class is first used.
            ExeName = Assembly.GetExecutingAssembly().Location;
            ExePath = Path.GetDirectoryName(ExeName);
        }

        public static string ExeName { get; private set;}

        public static string ExePath { get; private set; }

        [Localizable(false)]
        public static string GetFullFileName(this string fileName)
        {
            // A name with any directory part is used as given. A bare name such as "prog.bin"
            // becomes ExePath\prog.bin.
            return !string.IsNullOrEmpty(Path.GetDirectoryName(fileName)) ? fileName : ExePath + @"\" + fileName;
        }

        /// <summary>
        /// Builds a frame of the form 0x55, length (payload + 1, little-endian, 2 bytes), payload,
        /// then the XOR of all these bytes. Inside the frame, 0x55 becomes AA FF and 0xAA becomes
        /// AA 00, so 0x55 appears only as the first byte. For example, payload {0x55} gives 55 02
        /// 00 AA FF 57.
        /// </summary>
        private static byte[] Prepare(this byte[] ar)
        {
            var list = new List<byte>();
            byte tail = 0;
            var len = ar.Length+1;
            var ar1 = (byte) len;
            tail ^= ar1;
            var ar2 = (byte) (len >> 8);
            tail ^= ar2;
            list.Add(ar1);
            list.Add(ar2);
            foreach (var b in ar)
            {
                tail ^= b;
                list.Add(b);
            }
            list.Add(tail);
            var retVal = new List<byte> {0x55};
            foreach (var b in list)
            {
                switch (b)
                {
                        case 0x55:
                        {
                            retVal.Add(0xaa);
                            retVal.Add(0xff);}
                        break;
                    case 0xaa:
                        {
                            retVal.Add(0xaa);
                            retVal.Add(0);
                        }
                      break;
                    default:
                    {
                        retVal.Add(b);
                    }
                      break;
                }
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Returns 0 for null and the byte itself for a 1-byte array. Otherwise it reads the first
        /// two bytes as a little-endian value.
        /// </summary>
        public static ushort ToUShort(this byte[] ar)
        {
            if (ar == null)
                return 0;
            if (ar.Length != 1)
                return (ushort) (ar[0] | (ar[1] << 8));
            return ar[0];
        }

        /// <summary>
        /// For a null array nothing is written, not even the debug file. The debug file goes next
        /// to the program with the extension "base".
        /// </summary>
        public static void SaveToFile(this byte[] ar, string fileName, DebugInfo info)
        {
            if (ar == null)
                return;
            using (var fStream = new FileStream(fileName.GetFullFileName(), FileMode.Create))
                fStream.Write(ar, 0, ar.Length);
            fileName = Path.ChangeExtension(fileName, "base");
            info.SaveToFile(fileName);
        }

        /// <summary>
        /// Returns null unless both the program file and its "base" file exist. It also returns
        /// null on any exception. The debug info is loaded before the program bytes are read.
        /// </summary>
        public static byte[] LoadFromFile(this string fileName, DebugInfo info)
        {
            try
            {
            var basePath = Path.ChangeExtension(fileName, "base").GetFullFileName();
            fileName = fileName.GetFullFileName();
            if (!File.Exists(fileName)||!File.Exists(basePath))
                return null;
            info.LoadFromFile(basePath);
            using (var fStream = new FileStream(fileName, FileMode.Open,FileAccess.Read,FileShare.ReadWrite))
            {
                    return fStream.Read((int) fStream.Length);
            }
            }
            catch (Exception)
            { return null;}
        }

        /// <summary>
        /// Always writes exactly 2024 entries, 10 per line, with no comma after the last one. Bytes
        /// past the end of the array are written as zero, and bytes beyond the 2024th are dropped.
        /// </summary>
        [Localizable(false)]
        public static void SaveToTextFile(this byte[] ar, string fileName)
        {
            if(ar==null)
                return;
            using (var sw = new StreamWriter(fileName.GetFullFileName(),false,Encoding.ASCII))
            {
                sw.Write("__flash unsigned char Prog[] = {");
                for (var i = 0; i < 2024; i++)
                {
                    if(i%10==0)
                        sw.WriteLine();
                    sw.Write("{0}{1}",i<ar.Length?ar[i].ToHex():((byte)0).ToHex(),i==2023?string.Empty:",");
                }

                sw.Write("};");
            }
        }
    }
}
