using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.Panel.CommonPM3
{
    /// <summary>
    /// Binary form of PM3 commands inside a C0..C1 frame (the frame and its CRC are Welnovel.Panel.Common's
    /// FrameProcessor). Each command is: device id (length byte + ASCII), device number (byte),
    /// param id (length byte + ASCII), param type (Int32 LE), data type (byte), item count (UInt16 LE),
    /// then the items: Logic 1 byte, Int Int32 LE, Double 8 bytes LE, String and Binary UInt16 LE
    /// length + bytes (UTF-8 for strings); arrays hold items of their element kind.
    /// </summary>
    public class CommandSerializer
    {
        public IEnumerable<Command> ReadCommands(IEnumerable<byte> data)
        {
            // A byte[] is used as it is, and any other sequence is copied once.
            var bytes = data as byte[] ?? data.ToArray();
            var reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8);
            var result = new List<Command>();
            // Commands follow each other back to back until the end. If the data stops inside a
            // fixed-size field, the read throws EndOfStreamException.
            while (reader.BaseStream.Position < reader.BaseStream.Length)
                result.Add(ReadCommand(reader));
            return result;
        }

        public void WriteCommand(Command command, Stream stream)
        {
            // The writer is not disposed, so the caller's stream stays open. Flush pushes out what
            // it buffered.
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            WriteString8(writer, command.Device.Id);
            // The device number must fit a byte (0..255). A larger value keeps only its low 8
            // bits, so 300 goes out as 44.
            writer.Write((byte)command.Device.Number);
            WriteString8(writer, command.Param.Id);
            writer.Write((int)command.Param.Type);
            writer.Write((byte)command.Data.Type);
            // Item count must fit a UInt16. 70000 items would go out as 4464.
            writer.Write((ushort)command.Data.Items.Count);
            foreach (var item in command.Data.Items)
                WriteItem(writer, ElementType(command.Data.Type), item);
            writer.Flush();
        }

        private static Command ReadCommand(BinaryReader reader)
        {
            var command = new Command();
            command.Device.Id = ReadString8(reader);
            command.Device.Number = reader.ReadByte();
            command.Param.Id = ReadString8(reader);
            command.Param.Type = (ParamType)reader.ReadInt32();
            command.Data.Type = (DataType)reader.ReadByte();
            int count = reader.ReadUInt16();
            var elementType = ElementType(command.Data.Type);
            for (var i = 0; i < count; i++)
                command.Data.Items.Add(ReadItem(reader, elementType));
            return command;
        }

        /// <summary>
        /// Array types map to their element type. Scalar types map to themselves, so a scalar
        /// travels as an item list too.
        /// </summary>
        private static DataType ElementType(DataType type)
        {
            switch (type)
            {
                case DataType.IntArray: return DataType.Int;
                case DataType.DoubleArray: return DataType.Double;
                case DataType.StringArray: return DataType.String;
                default: return type;
            }
        }

        private static void WriteItem(BinaryWriter writer, DataType type, object item)
        {
            switch (type)
            {
                case DataType.Logic: writer.Write(Convert.ToBoolean(item)); break;
                case DataType.Int: writer.Write(Convert.ToInt32(item)); break;
                case DataType.Double: writer.Write(Convert.ToDouble(item)); break;
                case DataType.Binary:
                    var bytes = (byte[])item;
                    // Binary length must fit a UInt16, at most 65535 bytes.
                    writer.Write((ushort)bytes.Length);
                    writer.Write(bytes);
                    break;
                default:
                    // This branch covers String and any other type. The value goes out as
                    // invariant-culture text, so 1.5 is "1.5" in every locale, and null becomes an
                    // empty string.
                    var text = Encoding.UTF8.GetBytes(Convert.ToString(item, System.Globalization.CultureInfo.InvariantCulture) ?? "");
                    writer.Write((ushort)text.Length);
                    writer.Write(text);
                    break;
            }
        }

        private static object ReadItem(BinaryReader reader, DataType type)
        {
            switch (type)
            {
                case DataType.Logic: return reader.ReadBoolean();
                case DataType.Int: return reader.ReadInt32();
                case DataType.Double: return reader.ReadDouble();
                case DataType.Binary: return reader.ReadBytes(reader.ReadUInt16());
                default: return Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16()));
            }
        }

        private static void WriteString8(BinaryWriter writer, string value)
        {
            // Characters outside ASCII are sent as '?', and the id must be 255 bytes or fewer.
            var bytes = Encoding.ASCII.GetBytes(value ?? "");
            writer.Write((byte)bytes.Length);
            writer.Write(bytes);
        }

        private static string ReadString8(BinaryReader reader)
        {
            int length = reader.ReadByte();
            var bytes = reader.ReadBytes(length);
            // ReadBytes returns fewer bytes at the end of the stream rather than throwing, so the
            // check is needed.
            if (bytes.Length != length) throw new EndOfStreamException();
            return Encoding.ASCII.GetString(bytes);
        }
    }
}
