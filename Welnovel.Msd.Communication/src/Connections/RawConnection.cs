/*
 * Owns the TCP link to a device. Connect replaces the TcpClient and starts an asynchronous read
 * loop that feeds each received chunk to the FrameParser and re-arms itself. Write frames bytes
 * with the FrameComposer and sends them synchronously. The parser and composer are passed in and
 * disposed together with this object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Welnovel.Logger;

namespace Welnovel.Msd.Communication.Connections
{
    internal class RawConnection : IDisposable
    {
        private readonly ILogWriter log;
        private readonly FrameParser reader;
        private readonly FrameComposer writer;

        private readonly byte[] readBuffer = new byte[8192];

        /// <summary>
        /// The callback is static, so the stream and connection travel in the state tuple.
        /// readBuffer is reused only after parsing finishes, because the next read starts
        /// afterwards.
        /// </summary>
        private static void ReadCallback(IAsyncResult asyncResult)
        {
            var state = (Tuple<NetworkStream, RawConnection>)asyncResult.AsyncState;
            var stream = state.Item1;
            var connection = state.Item2;
            var buffer = connection.readBuffer;
            var connectionLog = connection.log;
            try
            {
                if (!stream.CanRead)
                    return;

                int bytesRead = stream.EndRead(asyncResult);
                // A zero-byte read means the peer closed the stream, and the loop ends silently.
                if (bytesRead <= 0)
                    return;

                try
                {
                    // Parse errors are logged without stopping the loop.
                    connection.reader.ParseLoop(buffer.Take(bytesRead), connectionLog);
                }
                catch (Exception ex)
                {
                    connectionLog.Error(ex);
                }

                if (!stream.CanRead)
                    return;

                stream.BeginRead(buffer, 0, buffer.Length, ReadCallback, state);
            }
            catch (InvalidOperationException)
            {
            }
            catch (IOException e)
            {
                // An IOException wrapping ObjectDisposedException is treated as a local close and
                // is not logged.
                var objectDisposedException = e.InnerException as ObjectDisposedException;
                if (objectDisposedException == null)
                {
                    connectionLog.Error(e);
                }
            }
        }

        /// <summary>
        /// Any failure, including use before Connect, is logged and returns false.
        /// </summary>
        public bool Write(IEnumerable<byte> bytes)
        {
            try
            {
                var stream = tcpClient.GetStream();
                if (!stream.CanWrite)
                    return false;

                var composed = writer.Compose(bytes);
                stream.Write(composed.Array, composed.Offset, composed.Count);
                stream.Flush();
                return true;
            }
            catch (Exception e)
            {
                log.Error(e);
                return false;
            }
        }

        public void Dispose()
        {
            tcpClient.Close();
            writer.Dispose();
            reader.Dispose();
        }
        
        private TcpClient tcpClient = new TcpClient();

        public RawConnection(FrameParser parser, FrameComposer composer, ILogWriter log)
        {
            this.log = log;
            reader = parser;
            writer = composer;
            // Requests continuous system-required and away-mode execution state through Native.
            Native.SetThreadExecutionState(Native.ExecutionState.AwayModeRequired | Native.ExecutionState.Continuous | Native.ExecutionState.SystemRequired);
        }

        public void Connect(ConnectionInfo info)
        {
            log.Debug("Trying to connect {0}:{1}", info.Hostname, info.Port);

            // Closing the previous client ends its read loop before the replacement is created.
            // Connect blocks until the TCP connection is made.
            tcpClient.Close();
            tcpClient = new TcpClient
                        {
                            ReceiveBufferSize = 2097152
                        };
            tcpClient.Connect(info.Hostname, info.Port);
            
            var stream = tcpClient.GetStream();
            stream.BeginRead(readBuffer, 0, readBuffer.Length, ReadCallback, Tuple.Create(stream, this));

            log.Info("CONNECTED {0}:{1}", info.Hostname, info.Port);
        }
    }
}
