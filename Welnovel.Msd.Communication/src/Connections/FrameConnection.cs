/*
 * Sends and receives typed frames over a RawConnection. Write serializes the frame id and body
 * into a reused buffer and passes the bytes on for framing. Incoming frames reach OnFrameParsed on
 * the read thread, which fills the matching shared instance from ReadableFrames and raises
 * FrameReaded. It then offers the frame to FrameWriterReader to release a waiting request. Read,
 * WriteQuery and WriteCommand hold the writer lock through the whole send and wait, so only one
 * request is outstanding at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Welnovel.Logger;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Connections
{
    internal class FrameConnection : IDisposable
    {
        public int MillisecondsTimeout { get; set; }
        public event Action<IReadableFrame> FrameReaded;

        private readonly ILogWriter log;
        private readonly RawConnection connection;
        private readonly FrameWriterReader reader;
        private readonly ReadableFrames readableFrames;
        private readonly FrameContext context;

        private readonly BinaryWriter writer = new BinaryWriter(new MemoryStream(4096), Globals.Encoding);
        private readonly Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// The first byte selects the frame type and the rest is its body. Only the first instance
        /// with a matching id receives it; unknown ids are logged as errors.
        /// </summary>
        private void OnFrameParsed(ArraySegment<byte> bytes)
        {
            if (bytes.Count < 1)
                return;
            var frameId = bytes.Array[bytes.Offset];
            foreach (var readableFrame in readableFrames)
                if (readableFrame.Id == frameId)
                {
                    // Each incoming frame overwrites the same instance, so the lock keeps code
                    // that locks that instance from seeing it half-read.
                    lock (readableFrame)
                    {
                        using (var memoryStream = new MemoryStream(bytes.Array, bytes.Offset + 1, bytes.Count - 1))
                        using (var binaryReader = new BinaryReader(memoryStream, Globals.Encoding))
                            readableFrame.Read(binaryReader, context);

                        // Handlers run before CheckReply, so a waiting request is released only
                        // after they finish. A handler taking over three seconds is logged as a
                        // warning.
                        if (FrameReaded != null)
                        {
                            stopwatch.Restart();
                            FrameReaded(readableFrame);
                            stopwatch.Stop();
                            if (stopwatch.Elapsed > TimeSpan.FromSeconds(3))
                                log.Warn("Processing time ({0} sec) is too long for event {1} (#{2})", stopwatch.Elapsed.TotalSeconds, readableFrame.GetType().Name, readableFrame.Id);
                        }

                        reader.CheckReply(readableFrame);

                        if (!Log.ExcludedReadableFrameIds.Contains(readableFrame.Id))
                            log.Debug("<<< {0} (#{1})\n{2}", readableFrame.GetType().Name, readableFrame.Id, readableFrame);
                    }
                    return;
                }
            log.Error("Unknown frame: #" + frameId);
        }

        /// <summary>
        /// Sends nothing and waits for the next frame with readableFrame's id; a timeout of 0 means
        /// MillisecondsTimeout is used.
        /// </summary>
        public T Read<T>(T readableFrame, int millisecondsTimeout = 0)
            where T : class, IReadableFrame
        {
            lock (writer)
                return reader.WriteRead(Write, null, readableFrame, millisecondsTimeout == 0 ? MillisecondsTimeout : millisecondsTimeout) as T;
        }

        /// <summary>
        /// A null frame counts as sent, which lets Read pass null through WriteRead. Returns false
        /// if the raw write fails, and in that case nothing is logged.
        /// </summary>
        public bool Write(IWritableFrame frame)
        {
            if (frame == null)
                return true;

            lock (writer)
            {
                var memoryStream = (MemoryStream)writer.BaseStream;
                memoryStream.SetLength(0);

                writer.Write(frame.Id);
                frame.Write(writer, context);
                writer.Flush();

                if (!connection.Write(memoryStream.GetBuffer().Take((int)memoryStream.Length)))
                    return false;

                log.Debug(">>> {0} (#{1})\n{2}{3}", 
                          frame.GetType().Name, 
                          frame.Id, 
                          frame,
                          CommandLineParser.HasKey("log_raw_msd_frames") ? "\n>>> " + BitConverter.ToString(memoryStream.GetBuffer(), 0, (int)memoryStream.Length) : string.Empty);
            }
            return true;
        }

        private IReadableFrame WriteRead(IWritableFrame writableFrame, IReadableFrame readableFrame, int millisecondsTimeout)
        {
            // Monitor locks are re-entrant, so Write can take the same lock from inside WriteRead
            // without blocking.
            lock (writer)
                return reader.WriteRead(Write, writableFrame, readableFrame, millisecondsTimeout == 0 ? MillisecondsTimeout : millisecondsTimeout);
        }

        public T WriteQuery<T>(IWritableFrame writableFrame, T readableFrame, int millisecondsTimeout = 0)
            where T : class, IReadableFrame
        {
            return WriteRead(writableFrame, readableFrame, millisecondsTimeout) as T;
        }

        public bool WriteCommand(IWritableFrame writableFrame, IReadableFrame readableFrame = null, int millisecondsTimeout = 0)
        {
            // True only if the reply is of the expected type, which defaults to the Ack type. A
            // timeout or failed send gives null and a Nack is not an Ack, so both give false.
            return (readableFrame ?? readableFrames.Ack).GetType().IsInstanceOfType(WriteRead(writableFrame, readableFrame, millisecondsTimeout));
        }

        public void Dispose()
        {
            // Taking the lock keeps disposal from happening in the middle of a send.
            lock (writer)
            {
                connection.Dispose();
                writer.Dispose();
            }
        }

        public void Connect(ConnectionInfo info)
        {
            connection.Connect(info);
        }

        public FrameConnection(ReadableFrames readableFrames,  FrameContext context, ILogWriter log)
        {
            this.log = log;
            reader = new FrameWriterReader(this.log);

            var parser = new FrameParser();
            parser.FrameParsed += OnFrameParsed;
            connection = new RawConnection(parser, new FrameComposer(), this.log);

            this.readableFrames = readableFrames;
            this.context = context;

            MillisecondsTimeout = 1500;
        }
    }
}
