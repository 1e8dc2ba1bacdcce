/*
 * Hosts the notification pipe into which a panel process writes single-byte codes, and turns those
 * codes into events. The constructor creates a single-instance, byte-mode pipe with an access
 * list, and a BackgroundWorker then blocks until a client connects and starts an asynchronous
 * read. EndRead handles each completed read and starts the next one. That loop ends on a shutdown
 * code, a zero-length read or an exception. Keep-alive codes are answered on the same pipe.
 * PanelPipeClient creates one server per Connect and relays its events.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ComponentModel;

namespace Welnovel.Analytic31.PipePanelConnection
{
    public class PanelPipeServer
    {
        public string ServerName { get; private set; }

        private readonly NamedPipeServerStream _server;
        public event Action ShutDown;
        public event Action Recompose;
        public event Action SessionStop;
        public event Action SessionStart;
        public event Action<Exception> Error;
         
        /// <summary>
        /// Each read takes up to 1024 code bytes, which are handled one at a time.
        /// </summary>
        private readonly byte[] _buffer = new byte[1024];
        /// <summary>
        /// Static, so it switches keep-alive replies on or off for every server in the process at
        /// once.
        /// </summary>
        public static bool IsAlive = true;
        public PanelPipeServer(string serverName)
        {
            // Built-in Users may read and write data and attributes and create instances; the
            // creator owner and LocalSystem get full control.
            PipeSecurity ps = new PipeSecurity();
            ps.AddAccessRule(new PipeAccessRule(
              new System.Security.Principal.SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                PipeAccessRights.ReadData |
                PipeAccessRights.WriteData |
                PipeAccessRights.ReadAttributes |
                PipeAccessRights.WriteAttributes |
                PipeAccessRights.ReadExtendedAttributes |
                PipeAccessRights.WriteExtendedAttributes |
                PipeAccessRights.CreateNewInstance |
                PipeAccessRights.ReadPermissions,
                AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(
              new System.Security.Principal.SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null),
                PipeAccessRights.FullControl,
                AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(
              new System.Security.Principal.SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                PipeAccessRights.FullControl,
                AccessControlType.Allow));
            // With a maximum of one instance, a second server with the same name throws on
            // creation. The buffers are 1 MiB each way.
            _server = new NamedPipeServerStream(serverName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 1024 * 1024, 1024 * 1024, ps);
            ServerName = serverName;

            // WaitForConnection blocks, so it runs on the worker and the constructor returns
            // without waiting for a client.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                try
                {
                    _server.WaitForConnection();
                    _server.BeginRead(_buffer, 0, _buffer.Length, new AsyncCallback(EndRead), _server);
                }
                catch (Exception ex)
                {
                    Error(ex);
                }

            };
            bw.RunWorkerAsync();
        }

        public void Disconnect()
        {
             // Only a connected pipe is flushed and closed; a pipe still waiting for its client is
             // left as it is.
             if (_server.IsConnected)
            {
                _server.Flush();

                _server.Close();
            }
        }

        /// <summary>
        /// Each byte of a read is interpreted in order: 0 shutdown, 1 recompose, 2 session
        /// start, 3 session stop, 4 keep-alive. Other codes are ignored, and the next read is then
        /// started.
        /// </summary>
        private void EndRead(IAsyncResult ar)
        {
            try
            {
                int read = _server.EndRead(ar);
                // A zero-length read means the client closed its end; Disconnect runs and no new
                // read is started.
                if (read > 0)
                {
                    for (int i = 0; i < read; i++)
                        switch (_buffer[i])
                        {
                            // Returns without starting another read, so any bytes after this one
                            // in the same buffer are skipped and no further codes arrive.
                            case 0:
                                if (ShutDown != null)
                                    ShutDown();
                                this.Disconnect();
                                return;
                            case 1:
                                if (Recompose != null)
                                    Recompose();
                                break;
                            case 2:
                                if (SessionStart != null)
                                    SessionStart();
                                break;
                            case 3:
                                if (SessionStop != null)
                                    SessionStop();
                                break;
                            case 4:
                                if (IsAlive)
                                    Analytic31.CommonClasses.Utils.BeginInvoke(() => _server.Write(new byte[] { 0x00 }, 0, 1));
                                break;
                        }
                    // Starts the next read only after the whole buffer is handled, so at most one
                    // read is pending at a time.
                    _server.BeginRead(_buffer, 0, _buffer.Length, new AsyncCallback(EndRead), _server);
                }
                else
                    Disconnect();
            }
            catch (Exception ex)
            {
                // An exception is reported through Error and leaves no read pending, so
                // notifications stop arriving after it.
                if (Error != null)
                    Error(ex);
            }

        }

    
    }
}
