using System.IO;
using Welnovel.Analytic31.CommonClasses.Connection;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    /// <summary>
    /// Writes a PDA (3D) channel to the side file of a chromatogram and reads it back.
    /// </summary>
    public static class PDAWork
    {
        public static void SaveToStream(FixChannel3D channel, Stream stream)
        {
            var writer = new BinaryWriter(stream);
            writer.Write((int)PDADataType.Normal);
            writer.Write(channel.Name ?? string.Empty);
            writer.Write(channel.Frequency);
            writer.Write(channel.StartTime);
            writer.Write(channel.StartScan);
            writer.Write(channel.EndScan);
            writer.Write(channel.CountPerScan);
            WriteArray(writer, channel.FixChannels);
            WriteArray(writer, channel.FixChannelWidths);
            var data = channel.Data;
            int count = data == null ? 0 : data.Count;
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                writer.Write(data[i]);
            }
            writer.Flush();
        }

        /// <summary>
        /// An empty stream gives null.
        /// </summary>
        public static FixChannel3D LoadFromStream(Stream stream)
        {
            if (stream.Length == 0)
            {
                return null;
            }
            var reader = new BinaryReader(stream);
            reader.ReadInt32();
            var channel = new FixChannel3D
            {
                Name = reader.ReadString(),
                Frequency = reader.ReadDouble(),
                StartTime = reader.ReadDouble(),
                StartScan = reader.ReadDouble(),
                EndScan = reader.ReadDouble(),
                CountPerScan = reader.ReadInt32(),
                FixChannels = ReadArray(reader),
                FixChannelWidths = ReadArray(reader)
            };
            int count = reader.ReadInt32();
            var data = new RecordData<float>(count);
            for (int i = 0; i < count; i++)
            {
                data.Data[i] = reader.ReadSingle();
            }
            data.SetCount(count);
            channel.Data = data;
            return channel;
        }

        private static void WriteArray(BinaryWriter writer, float[] values)
        {
            writer.Write(values == null ? -1 : values.Length);
            if (values == null)
            {
                return;
            }
            foreach (var value in values)
            {
                writer.Write(value);
            }
        }

        private static float[] ReadArray(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            if (length < 0)
            {
                return null;
            }
            var values = new float[length];
            for (int i = 0; i < length; i++)
            {
                values[i] = reader.ReadSingle();
            }
            return values;
        }
    }
}
