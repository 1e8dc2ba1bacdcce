using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    /// <summary>
    /// Writes a PDA (3D) channel to the side file of a chromatogram and reads it back.
    /// </summary>
    public static class PDAWork
    {
        /// <summary>
        /// Before a record: the chromatogram's PDA channels start empty, on the time scale of the
        /// first 3D channel.
        /// </summary>
        public static void PrepareRecordBuildPDAChannels(Welnovel.Chromatogram.Model.Chromatogram chromatogram, List<FixChannel3D> channels3D)
        {
            if (channels3D == null || !channels3D.Any())
            {
                return;
            }
            var channel3D = channels3D.First();
            foreach (var channel in chromatogram.Channels.Where(a => a.IsPDAChannel()))
            {
                channel.Samples.StartTime = channel3D.StartTime;
                channel.Samples.Frequency = channel3D.Frequency;
                channel.Samples.Data = new List<double>();
            }
        }

        /// <summary>
        /// While recording: each PDA channel gets the scans added to the 3D channel since the last
        /// call, as the mean over its wave band (less the mean over its suppression band, if set).
        /// </summary>
        public static void RecordBuildPDAChannels(Welnovel.Chromatogram.Model.Chromatogram chromatogram, List<FixChannel3D> channels3D)
        {
            var channel3D = channels3D.First();
            foreach (var channel in chromatogram.Channels.Where(a => a.IsPDAChannel()))
            {
                var data = channel.Samples.Data;
                var suppresionValue = channel.GetPDASuppresionValue();
                if (double.IsNaN(suppresionValue))
                {
                    channel3D.FillScanData(channel.GetPDAValue(), channel.GetPDAWidth(), data);
                }
                else
                {
                    channel3D.FillScanDataEx(channel.GetPDAValue(), channel.GetPDAWidth(), suppresionValue, channel.GetPDASuppresionWidth(), data);
                }
            }
        }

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

        /// <summary>
        /// A chromatogram channel of the 3D channel at one wave (the mean over the band of the
        /// given width); an existing channel passed in is filled instead of a new one.
        /// </summary>
        public static Channel CreatePDAChannel(FixChannel3D channel3D, double wave, double width, Channel channel = null)
        {
            return CreatePDAChannelEx(channel3D, wave, width, double.NaN, double.NaN, channel);
        }

        /// <summary>
        /// As CreatePDAChannel, less the mean over the suppression band; a NaN suppression wave
        /// gives the plain channel.
        /// </summary>
        public static Channel CreatePDAChannelEx(FixChannel3D channel3D, double wave, double width,
            double suppresionWave, double suppresionWidth, Channel channel = null)
        {
            channel = channel ?? new Channel();
            var data = new List<double>();
            if (double.IsNaN(suppresionWave))
            {
                channel3D.FillScanData(wave, width, data);
                channel.Name = string.Format("{0} {1:0.#}", channel3D.Name, wave);
            }
            else
            {
                channel3D.FillScanDataEx(wave, width, suppresionWave, suppresionWidth, data);
                channel.Name = string.Format("{0} {1:0.#}-{2:0.#}", channel3D.Name, wave, suppresionWave);
            }
            channel.DetectorType = "PDA";
            channel.IsIntegrable = true;
            channel.SetPDAValue(wave);
            channel.SetPDAWidth(width);
            channel.SetPDASuppresionValue(suppresionWave);
            channel.SetPDASuppresionWidth(suppresionWidth);
            channel.Samples.StartTime = channel3D.StartTime;
            channel.Samples.Frequency = channel3D.Frequency;
            channel.Samples.Data = data;
            return channel;
        }

        /// <summary>
        /// Copies the name, PDA settings and points of one PDA channel into another.
        /// </summary>
        public static void CopyPDAChannel(Channel source, Channel destination)
        {
            if (ReferenceEquals(source, destination))
            {
                return;
            }
            destination.Name = source.Name;
            destination.DetectorType = source.DetectorType;
            destination.IsIntegrable = source.IsIntegrable;
            destination.SetPDAValue(source.GetPDAValue());
            destination.SetPDAWidth(source.GetPDAWidth());
            destination.SetPDASuppresionValue(source.GetPDASuppresionValue());
            destination.SetPDASuppresionWidth(source.GetPDASuppresionWidth());
            destination.Samples.StartTime = source.Samples.StartTime;
            destination.Samples.Frequency = source.Samples.Frequency;
            destination.Samples.Data = source.Samples.Data;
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
