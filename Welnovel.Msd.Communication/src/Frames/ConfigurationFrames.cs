/*
 * Converts the instrument configuration between engineering units and its wire form.
 * ConfigurationReadable decodes frame 49 into doubles, ConfigurationWritable encodes the same four
 * values as frame 48 using the inverse scaling, and CopyFrom on each side moves values across
 * without touching the wire. GetConfigurationWritable and SaveConfigurationWritable send empty
 * bodies, the former with the same ID 49 as ConfigurationReadable. ChangeIpWritable and
 * ChangeSerialIdWritable send the old value together with the new one.
 */
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
    /// <summary>
    /// 配置
    /// </summary>
    public class ConfigurationReadable : IReadableFrame
    {
        public const byte Id = 49;

        byte IReadableFrame.Id
        {
            get { return Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            // The wire value is in thousandths: a raw 1000000 becomes a Frequency of 1000.0. A raw
            // 0 gives a Frequency of 0, which IsUpdated treats as not loaded.
            Frequency = reader.ReadUInt32() * 0.001;
            // The signed 16-bit raw value maps to roughly ±490. For example, raw 32767 gives
            // 32767*500/32768/1.02 ≈ 490.18, and raw -32768 gives ≈ -490.2.
            Bender = reader.ReadInt16() * 500.0 / 32768.0 / 1.02;
            // One byte spans 0.75 up to just under 1.25: raw 0 gives 0.75, raw 128 gives 1.0, and
            // raw 255 gives about 1.248.
            DcRfRatio = reader.ReadByte() / 256.0 * 0.5 + 0.75;
            // The last byte is taken as ConfigurationParams flags without a range check. The body
            // totals 8 bytes (4+2+1+1).
            Params = (ConfigurationParams)reader.ReadByte();
        }

        /// <summary>
        /// 频率
        /// </summary>
        public double Frequency { get; private set; }

        /// <summary>
        /// 偏置电压
        /// </summary>
        public double Bender { get; private set; }

        /// <summary>
        /// 大小电压比
        /// </summary>
        public double DcRfRatio { get; private set; }

        /// <summary>
        /// 配置参数
        /// </summary>
        public ConfigurationParams Params { get; private set; }

        /// <summary>
        /// 是否已更新
        /// </summary>
        public bool IsUpdated
        {
            // Frequency doubles as the loaded marker, so a configuration whose real frequency is 0
            // also reads as not updated.
            get { return Frequency > 0; }
        }

        /// <summary>
        /// Only Frequency is reset and the other properties keep their last values. IsUpdated stays
        /// false until a Read or CopyFrom sets a positive frequency.
        /// </summary>
        public void Invalidate()
        {
            Frequency = 0;
        }

        /// <summary>
        /// Copies all four values from an outgoing configuration, so IsUpdated then follows the
        /// copied Frequency. It returns this for chaining.
        /// </summary>
        internal ConfigurationReadable CopyFrom(ConfigurationWritable configuration)
        {
            Frequency = configuration.Frequency;
            Bender = configuration.Bender;
            DcRfRatio = configuration.DcRfRatio;
            Params = configuration.Params;
            return this;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Frequency = ").Append(Frequency).AppendLine();
            builder.Append("Bender    = ").Append(Bender).AppendLine();
            builder.Append("DcRfRatio = ").Append(DcRfRatio).AppendLine();
            builder.Append("Params    = ").Append(Params).AppendLine();
            return builder.ToString();
        }
    }

    /// <summary>
    /// 配置
    /// </summary>
    public class ConfigurationWritable : IWritableFrame
    {
        /// <summary>
        /// Writing uses ID 48, which differs from the 49 used by ConfigurationReadable and
        /// GetConfigurationWritable.
        /// </summary>
        public const byte Id = 48;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            // This is the inverse of the read scaling: Frequency 1000.0 becomes raw 1000000, with
            // the conversion to an integer done by IntConverter.
            writer.Write(IntConverter.ToUInt32(Frequency * 1000.0));
            // The 1.02 factor multiplies here where the reader divides, so Bender 490.18 maps back
            // to about 32767.
            writer.Write(IntConverter.ToInt16(Bender / 500.0 * 32768.0 * 1.02));
            // DcRfRatio 1.0 maps to 128 and 0.75 maps to 0. The byte range covers 0.75 up to just
            // under 1.25.
            writer.Write(IntConverter.ToUInt8((DcRfRatio - 0.75) / 0.5 * 256.0));
            writer.Write((byte)Params);
        }

        /// <summary>
        /// 频率
        /// </summary>
        public double Frequency { get; set; }

        /// <summary>
        /// 偏置电压
        /// </summary>
        public double Bender { get; set; }

        /// <summary>
        /// 大小电压比
        /// </summary>
        public double DcRfRatio { get; set; }

        /// <summary>
        /// 配置参数
        /// </summary>
        public ConfigurationParams Params { get; set; }

        /// <summary>
        /// Copies all four decoded values, so writing this object back reproduces them apart from
        /// rounding in the integer scaling. It returns this for chaining.
        /// </summary>
        public ConfigurationWritable CopyFrom(ConfigurationReadable configuration)
        {
            Frequency = configuration.Frequency;
            Bender = configuration.Bender;
            DcRfRatio = configuration.DcRfRatio;
            Params = configuration.Params;
            return this;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Frequency = ").Append(Frequency).AppendLine();
            builder.Append("Bender    = ").Append(Bender).AppendLine();
            builder.Append("DcRfRatio = ").Append(DcRfRatio).AppendLine();
            builder.Append("Params    = ").Append(Params).AppendLine();
            return builder.ToString();
        }
    }

    /// <summary>
    /// 获取配置
    /// </summary>
    internal class GetConfigurationWritable : IWritableFrame
    {
        public const byte Id = 49;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        /// <summary>
        /// The body is empty, so the frame ID alone carries the request.
        /// </summary>
        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
        }
    }

    /// <summary>
    /// 保存配置
    /// </summary>
    internal class SaveConfigurationWritable : IWritableFrame
    {
        public const byte Id = 50;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        /// <summary>
        /// The body is empty; only the ID distinguishes this from GetConfigurationWritable.
        /// </summary>
        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
        }
    }

    /// <summary>
    /// 更改IP
    /// </summary>
    internal class ChangeIpWritable : IWritableFrame
    {
        public const byte Id = 51;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        /// <summary>
        /// Four unsigned 32-bit values are written in declared order, each little-endian as
        /// BinaryWriter writes them, for a 16-byte body.
        /// </summary>
        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            writer.Write(OldIpAddress);
            writer.Write(IpAddress);
            writer.Write(IpAddressMask);
            writer.Write(IpAddressGate);
        }

        /// <summary>
        /// 原IP地址
        /// </summary>
        public uint OldIpAddress { get; set; }

        /// <summary>
        /// 新IP地址
        /// </summary>
        public uint IpAddress { get; set; }

        /// <summary>
        /// 子网掩码
        /// </summary>
        public uint IpAddressMask { get; set; }

        /// <summary>
        /// 网关地址
        /// </summary>
        public uint IpAddressGate { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // Addresses are shown in hexadecimal, padded to at least four digits.
            builder.Append("OldIpAddress  = ").Append(OldIpAddress.ToString("X4")).AppendLine();
            builder.Append("IpAddress     = ").Append(IpAddress.ToString("X4")).AppendLine();
            builder.Append("IpAddressMask = ").Append(IpAddressMask.ToString("X4")).AppendLine();
            builder.Append("IpAddressGate = ").Append(IpAddressGate.ToString("X4")).AppendLine();
            return builder.ToString();
        }
    }

    /// <summary>
    /// 更改设备序列号
    /// </summary>
    internal class ChangeSerialIdWritable : IWritableFrame
    {
        public const byte Id = 245;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            // Each serial ID takes exactly 8 bytes, so the body is 16 bytes with the old value
            // first.
            writer.Write(Convert(OldSerialId));
            writer.Write(Convert(SerialId));
        }

        private static byte[] Convert(string value)
        {
            // Null becomes empty, the text is padded with spaces to 8 characters, and the encoded
            // bytes are cut to 8. For example, "AB12" becomes "AB12" followed by four spaces,
            // while longer text is truncated at the eighth byte.
            return Globals.Encoding.GetBytes((value ?? string.Empty).PadRight(8)).Take(8).ToArray();
        }

        /// <summary>
        /// 原设备序列号
        /// </summary>
        public string OldSerialId { get; set; }

        /// <summary>
        /// 设备序列号
        /// </summary>
        public string SerialId { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("OldSerialId = ").Append(OldSerialId).AppendLine();
            builder.Append("SerialId    = ").Append(SerialId).AppendLine();
            return builder.ToString();
        }
    }
}
