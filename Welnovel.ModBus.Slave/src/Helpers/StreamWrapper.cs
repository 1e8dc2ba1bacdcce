/*
 * Lets one description of a register layout work in either direction. Each As* call either reads a
 * value from the stream and passes it to the setter, or takes the value from the getter and writes
 * it to the stream. A caller lists its fields once as getter/setter pairs. A WriteWrapper then
 * applies incoming register data to the object, and a ReadWrapper fills the stream with the
 * object's values. Address converts between the stream's byte position and a 16-bit register
 * index.
 */
using System;
using System.IO;
using Welnovel.ModBus.Helpers;

namespace Welnovel.ModBus.Slave.Helpers
{
    public abstract class StreamWrapper
    {
        /// <summary>
        /// Shared cursor: each As* call reads or writes at the current position, so the order of
        /// calls sets the register layout.
        /// </summary>
        protected readonly Stream Stream;

        /// <summary>
        /// Each member takes both delegates so that one layout description serves both directions.
        /// The subclass decides which delegate it calls.
        /// </summary>
        public abstract void AsInt32(Func<int> getter, Action<int> setter);
        public abstract void AsInt16(Func<short> getter, Action<short> setter);
        public abstract void AsUInt32(Func<uint> getter, Action<uint> setter);
        public abstract void AsUInt16(Func<ushort> getter, Action<ushort> setter);
        /// <summary>
        /// The inverse flag is passed unchanged to the stream reader or writer.
        /// </summary>
        public abstract void AsSingle(Func<float> getter, Action<float> setter, bool inverse = false);
        public abstract void AsDouble(Func<double> getter, Action<double> setter, bool inverse = false);
        public abstract void AsString(Func<string> getter, Action<string> setter, int length);
        public abstract void AsInt64(Func<long> getter, Action<long> setter, bool inverse = false);

        protected StreamWrapper(Stream stream)
        {
            Stream = stream;
        }

        /// <summary>
        /// Two bytes per register. Byte position 6 gives Address 3, an odd position 7 truncates to
        /// 3, and setting Address 5 moves the stream to byte 10.
        /// </summary>
        public int Address
        {
            get { return (int)(Stream.Position / 2); }
            set { Stream.Position = value * 2; }
        }
    }

    /// <summary>
    /// Data flows from the stream into the object: getters are ignored, and each value read is
    /// handed to the setter.
    /// </summary>
    public class WriteWrapper : StreamWrapper
    {
        public WriteWrapper(Stream stream) : base(stream)
        {
        }

        public override void AsInt32(Func<int> getter, Action<int> setter)
        {
            setter(ModBusStreamReader.ReadInt32(Stream));
        }

        public override void AsInt16(Func<short> getter, Action<short> setter)
        {
            setter(ModBusStreamReader.ReadInt16(Stream));
        }

        public override void AsUInt32(Func<uint> getter, Action<uint> setter)
        {
            setter(ModBusStreamReader.ReadUInt32(Stream));
        }

        public override void AsUInt16(Func<ushort> getter, Action<ushort> setter)
        {
            setter(ModBusStreamReader.ReadUInt16(Stream));
        }

        public override void AsSingle(Func<float> getter, Action<float> setter, bool inverse = false)
        {
            setter(ModBusStreamReader.ReadSingle(Stream, inverse));
        }

        public override void AsDouble(Func<double> getter, Action<double> setter, bool inverse = false)
        {
            setter(ModBusStreamReader.ReadDouble(Stream, inverse));
        }

        public override void AsString(Func<string> getter, Action<string> setter, int length)
        {
            // The length argument goes to the reader to tell it how much to consume.
            setter(ModBusStreamReader.ReadString(Stream, length));
        }

        public override void AsInt64(Func<long> getter, Action<long> setter, bool inverse = false)
        {
            setter(ModBusStreamReader.ReadInt64(Stream, inverse));
        }
    }

    /// <summary>
    /// Data flows from the object into the stream: setters are ignored, and each getter's value is
    /// written at the current position.
    /// </summary>
    internal class ReadWrapper : StreamWrapper
    {
        public ReadWrapper(Stream stream) : base(stream)
        {
        }

        public override void AsInt32(Func<int> getter, Action<int> setter)
        {
            ModBusStreamWriter.WriteInt32(Stream, getter());
        }

        public override void AsInt16(Func<short> getter, Action<short> setter)
        {
            ModBusStreamWriter.WriteInt16(Stream, getter());
        }

        public override void AsUInt32(Func<uint> getter, Action<uint> setter)
        {
            ModBusStreamWriter.WriteUInt32(Stream, getter());
        }

        public override void AsUInt16(Func<ushort> getter, Action<ushort> setter)
        {
            ModBusStreamWriter.WriteUInt16(Stream, getter());
        }

        public override void AsSingle(Func<float> getter, Action<float> setter, bool inverse = false)
        {
            ModBusStreamWriter.WriteSingle(Stream, getter(), inverse);
        }

        public override void AsDouble(Func<double> getter, Action<double> setter, bool inverse = false)
        {
            ModBusStreamWriter.WriteDouble(Stream, getter(), inverse);
        }

        public override void AsString(Func<string> getter, Action<string> setter, int length)
        {
            ModBusStreamWriter.WriteString(Stream, getter());
        }

        public override void AsInt64(Func<long> getter, Action<long> setter, bool inverse = false)
        {
            ModBusStreamWriter.WriteInt64(Stream, getter(), inverse);
        }
    }
}
