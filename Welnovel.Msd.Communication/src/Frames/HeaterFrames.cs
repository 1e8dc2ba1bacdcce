/*
 * Handles the direct-input probe heater channel, ID 6 in both directions, where the first body
 * byte is a sub-command. DirectInputReadable copies the remaining frame into its own buffer, then
 * fills a DirectInputState on sub-command 0 or a DirectInputVersion on 1, reusing any existing
 * object. DirectInputWritable is prepared by calling WriteMethod, QueryState or StartMethod, each
 * of which resets its private buffer and writes a sub-command, and Write then copies that buffer
 * out. Both types own a MemoryStream-backed reader or writer and are disposable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.Communication.Frames
{
    /// <summary>
    /// 加热状态
    /// </summary>
    public class DirectInputState
    {
        public DirectInputHeater Heater { get; internal set; }
        public double ActualValue { get; internal set; }
        public double TargetValue { get; internal set; }
        public DirectInputError Error { get; internal set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Heater      = ").Append(Heater).AppendLine();
            builder.Append("ActualValue = ").Append(ActualValue).AppendLine();
            builder.Append("TargetValue = ").Append(TargetValue).AppendLine();
            builder.Append("Error       = ").Append(Error).AppendLine();
            return builder.ToString();
        }
    }

    /// <summary>
    /// 版本信息
    /// </summary>
    public class DirectInputVersion
    {
        public byte Hardware { get; internal set; }
        public byte Software { get; internal set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Hardware = ").Append(Hardware).AppendLine();
            builder.Append("Software = ").Append(Software).AppendLine();
            return builder.ToString();
        }
    }

    /// <summary>
    /// 直接进样探杆加热状态
    /// </summary>
    public class DirectInputReadable : IReadableFrame, IDisposable
    {
        public const byte Id = 6;

        byte IReadableFrame.Id
        {
            get { return Id; }
        }

        void IReadableFrame.Read(BinaryReader reader, FrameContext context)
        {
            // Emptying the private buffer keeps bytes from a longer earlier frame from showing up
            // in ToString.
            _reader.BaseStream.SetLength(0);
            // CopyTo takes everything from the incoming stream's current position to its end.
            reader.BaseStream.CopyTo(_reader.BaseStream);
            _reader.BaseStream.Position = 0;
            // Unknown sub-commands are ignored, leaving State and Version as they were.
            switch (_reader.ReadByte())
            {
                case 0:
                    // The existing State object is updated in place, so references obtained
                    // earlier see the new values.
                    DirectInputState state = State ?? new DirectInputState();
                    state.Heater = (DirectInputHeater)_reader.ReadByte();
                    // Both values are read as unsigned 16-bit integers and stored without scaling.
                    state.ActualValue = _reader.ReadUInt16();
                    state.TargetValue = _reader.ReadUInt16();
                    state.Error = (DirectInputError)_reader.ReadByte();
                    State = state;
                    break;
                case 1:
                    DirectInputVersion version = Version ?? new DirectInputVersion();
                    version.Hardware = _reader.ReadByte();
                    version.Software = _reader.ReadByte();
                    Version = version;
                    break;
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }

        public DirectInputState State { get; private set; }

        public DirectInputVersion Version { get; private set; }

        private readonly BinaryReader _reader = new BinaryReader(new MemoryStream(1024), Globals.Encoding);

        public override string ToString()
        {
            MemoryStream stream = (MemoryStream)_reader.BaseStream;
            // GetBuffer limited to Length shows only the bytes of the last frame, in hex.
            return BitConverter.ToString(stream.GetBuffer(), 0, (int)stream.Length) + Environment.NewLine;
        }
    }

    /// <summary>
    /// 直接进样探杆升温方法
    /// </summary>
    internal class DirectInputWritable : IWritableFrame, IDisposable
    {
        public const byte Id = 6;

        byte IWritableFrame.Id
        {
            get { return Id; }
        }

        void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
        {
            // Rewinds the prepared buffer so the whole command, including the sub-command byte, is
            // appended. Calling Write before any builder method sends nothing.
            _writer.BaseStream.Position = 0;
            _writer.BaseStream.CopyTo(writer.BaseStream);
        }

        public void Dispose()
        {
            _writer.Dispose();
        }

        private IWritableFrame WriteCommand(byte command)
        {
            // Truncating first means a shorter command never carries trailing bytes from a longer
            // earlier one.
            _writer.BaseStream.SetLength(0);
            _writer.Write(command);
            return this;
        }

        public IWritableFrame WriteMethod(ICollection<Scanning.DirectInputIsotherm> isoterms)
        {
            WriteCommand(0);
            // The entry count is sent as a single byte ahead of the entries.
            _writer.Write((byte)isoterms.Count);
            foreach (var isoterm in isoterms)
            {
                // Each entry is Value, then Time as whole seconds in one byte, then Rate. The
                // widths of Value and Rate follow their declared types.
                _writer.Write(isoterm.Value);
                _writer.Write(IntConverter.ToUInt8(isoterm.Time.TotalSeconds));
                _writer.Write(isoterm.Rate);
            }
            return this;
        }

        public IWritableFrame QueryState()
        {
            // QueryState and StartMethod send only the sub-command byte, 1 and 2 respectively.
            return WriteCommand(1);
        }

        public IWritableFrame StartMethod()
        {
            return WriteCommand(2);
        }

        private readonly BinaryWriter _writer = new BinaryWriter(new MemoryStream(1024), Globals.Encoding);

        public override string ToString()
        {
            MemoryStream stream = (MemoryStream)_writer.BaseStream;
            return BitConverter.ToString(stream.GetBuffer(), 0, (int)stream.Length) + Environment.NewLine;
        }
    }
}
