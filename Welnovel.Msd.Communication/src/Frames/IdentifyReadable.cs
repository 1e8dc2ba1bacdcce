/*
 * Decodes identify reply 0x02 into fixed-width ids, a type and hardware version, and two strings
 * that each carry a length prefix, then derives feature flags from the software version text.
 * Other frames read these flags through FrameContext; ElectDataReadable, for one, uses them to
 * choose its sample width. OnHardVersion lets callers pick a constant per hardware version, with a
 * fallback.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Welnovel.Msd.Communication.Frames
{
    public class IdentifyReadable : IReadableFrame
    {
        public const byte Id = 0x02;

        byte IReadableFrame.Id
        {
            get { return IdentifyReadable.Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            // The 16 raw bytes are stored as hex pairs joined by hyphens.
            this.UniqueId = BitConverter.ToString(reader.ReadBytes(16));
            // Eight characters are read and trailing whitespace is trimmed; if nothing is left,
            // IsUpdated is false.
            this.SerialId = new string(reader.ReadChars(8)).TrimEnd();
            this.Type = reader.ReadUInt16();
            this.HardVersion = reader.ReadUInt16();
            // A length byte comes before each string, and trailing NUL padding is stripped.
            this.Name = new string(reader.ReadChars(reader.ReadByte())).TrimEnd('\0');
            this.SoftVersion = new string(reader.ReadChars(reader.ReadByte())).TrimEnd('\0');
            this.Flags = Parse(this.SoftVersion ?? string.Empty);
        }

        private static IdentifyFlags Parse(string text)
        {
            var flags = default(IdentifyFlags);

            var items = text.Split(' ');
            if (items.Length == 0) { return flags; }

            ulong ul;
            var lastItem = items[items.Length - 1];
            // If the last space-separated word starts with '$', it is read as hex and becomes the
            // base flags, so a text ending in "$3" starts from value 3.
            if (lastItem.StartsWith("$") && ulong.TryParse(lastItem.TrimStart('$'), NumberStyles.HexNumber, null, out ul))
            {
                flags = (IdentifyFlags)ul;
            }

            var version = default(Version);
            // The first word, without a leading 'v', must equal version 0.24 exactly. "v0.24" adds
            // ElectDataInt32, but "v0.24.1" does not, because its build part makes the versions
            // unequal.
            if (Version.TryParse(items[0].TrimStart('v'), out version) && version == new Version(0, 24))
            {
                flags |= IdentifyFlags.ElectDataInt32;
            }

            // The match is on a substring anywhere in the text, not just the first word.
            if (text.Contains("BF Loader"))
            {
                flags |= IdentifyFlags.WaitingForRom;
            }

            return flags;
        }

        public string UniqueId { get; private set; }

        public string SerialId { get; private set; }

        public uint Type { get; private set; }

        public uint HardVersion { get; private set; }

        public string Name { get; private set; }

        public string SoftVersion { get; private set; }

        public bool IsUpdated { get { return !string.IsNullOrEmpty(this.SerialId); } }

        public IdentifyFlags Flags { get; private set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("UniqueId    = ").Append(this.UniqueId).AppendLine();
            sb.Append("SerialId    = ").Append(this.SerialId).AppendLine();
            sb.Append("Type        = 0x").Append(this.Type.ToString("X")).AppendLine();
            sb.Append("HardVersion = ").Append(this.HardVersion).AppendLine();
            sb.Append("Name        = ").Append(this.Name).AppendLine();
            sb.Append("SoftVersion = ").Append(this.SoftVersion).AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Hardware version 1 selects v1, versions 2 and 4 select v2, and version 3 selects v3. Any
        /// other version, or a NaN choice, falls back to def, so on version 4, OnHardVersion(30,
        /// 15.5) returns 30 because v2 is NaN.
        /// </summary>
        public double OnHardVersion(double def, double v1 = Double.NaN, double v2 = Double.NaN, double v3 = Double.NaN)
        {
            var res = Double.NaN;
            switch (this.HardVersion)
            {
                case 1: res = v1; break;
                case 2: res = v2; break;
                case 3: res = v3; break;
                case 4: res = v2; break;
                default: break;
            }

            if (!Double.IsNaN(res)) { return res; }

            return def;
        }
    }
}
