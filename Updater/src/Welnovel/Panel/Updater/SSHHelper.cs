/*
 * Copies the signed package's files to a remote host over SFTP, recreating their folders under the
 * desktop root. It then drives an interactive shell to run the uploaded setup script and waits for
 * the script to report completion. Callers construct the helper and call Connect, which opens both
 * clients and the shell stream, before Upload and RunScripts. A static reset event is shared by
 * every instance: RunScripts clears it while the script runs, and the constructor refuses to start
 * while it stays clear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Welnovel.Panel.Updater
{
    public class SSHHelper : IDisposable
    {
        private static readonly ManualResetEvent _finishedEvent = new(true);
        private readonly string _ip;
        private readonly Action<string> _onMessage;
        private readonly SftpClient _sftp;
        private readonly SshClient _ssh;
        private readonly Dictionary<string, bool> _dirs = new();
        private const string Root = "/home/pi/Desktop";
        private const string Setup = "/home/pi/Desktop/Setup/";
        private ShellStream _shellStream;

        public SSHHelper(string ip, string userName, string password, Action<string> onMessage)
        {
            // Waits up to one second for a script run by another instance in the process to
            // finish, then throws.
            if (!_finishedEvent.WaitOne(1000))
            {
                throw new Exception("Previous update not finished...");
            }

            _ip = ip;
            _onMessage = onMessage;
            _ssh = new SshClient(ip, userName, password);
            _sftp = new SftpClient(ip, userName, password);
        }

        public bool Upload(string path, Action<KeyValuePair<string, Stream>, double> action)
        {
            _dirs.Clear();
            var files = FilesSource.GetFiles(path);
            foreach (var file in files)
            {
                // A part name such as "/Setup/setupPi.sh" lands at
                // "/home/pi/Desktop/Setup/setupPi.sh", and its parent folders are created first.
                var dir = ConstructDir(Root, Path.GetDirectoryName(file.Key));
                CreateDirectory(_sftp, dir);
                using (var stream = _sftp.Create(Path.Combine(dir, Path.GetFileName(file.Key) ?? "").Replace('\\', '/')))
                {
                    using (var input = file.Value.Key)
                        input.CopyTo(stream);
                    stream.Flush();
                }

                action.Invoke(new KeyValuePair<string, Stream>(file.Key, file.Value.Key), file.Value.Value);
            }

            return true;
        }


        public bool RunScripts(string serverIp, string gcIp, int gcPort, string monitorType, string wifiSsid, string wifiPassword)
        {
            var stream = _shellStream;
            _finishedEvent.Reset();
            stream.WriteLine($"sudo su");
            stream.WriteLine($"cd {Setup}");
            stream.WriteLine($"sudo chmod 777 setupPi.sh");
            Thread.Sleep(3000);
            // printf writes each quoted argument on its own line, so the script reads them in
            // order as answers: monitor type, server IP, chromatograph IP (a fixed address when
            // null), port, SSID, password.
            stream.WriteLine($"printf '%s\\n' {Quote(monitorType)} {Quote(serverIp)} {Quote(gcIp ?? "192.168.55.99")} {Quote(gcPort.ToString())} {Quote(wifiSsid)} {Quote(wifiPassword)} | ./setupPi.sh");
            // Returns early once shell output reports "Installation complete". The event is set
            // afterwards either way so later instances aren't blocked, and the result says whether
            // completion was seen within ten minutes.
            var isFinished = _finishedEvent.WaitOne(TimeSpan.FromMinutes(10));
            _finishedEvent.Set();
            return isFinished;
        }

        /// <summary>
        /// Wraps the value in single quotes for the shell and turns each embedded quote into '\'',
        /// so it's becomes 'it'\''s' and null becomes ''.
        /// </summary>
        private static string Quote(string value) => "'" + (value ?? "").Replace("'", "'\\''") + "'";

        public void RunCommand(string command)
        {
            _shellStream.WriteLine($"{command}");
        }

        public bool Isconnected => _ssh?.IsConnected ?? false;

        public bool Connect()
        {
            try
            {
                _ssh.Connect();
                _sftp.Connect();
                // Opens a terminal of 64 columns by 128 rows with a 64 KB buffer. Subscribing here
                // forwards every later output chunk to the message callback.
                _shellStream = _ssh.CreateShellStream("xterm-mono", 64, 128, 1000, 800, 65536);
                _shellStream.DataReceived += ShellDataReceived;
                return true;
            }
            catch (Exception _)
            {
                return false;
            }
        }

        private void ShellDataReceived(object sender, ShellDataEventArgs e)
        {
            string txt = Encoding.UTF8.GetString(e.Data);
            // Each received chunk is decoded separately, so completion is only recognised when a
            // chunk starts with the marker text.
            if (txt == "\r\n") return;
            if (txt.StartsWith("Installation complete")) _finishedEvent.Set();
            _onMessage.Invoke(txt);
        }

        public void Disconnect()
        {
            _sftp.Disconnect();
            _ssh.Disconnect();
        }

        public void Dispose()
        {
            Disconnect();
            _ssh?.Dispose();
            _sftp?.Dispose();
        }

        private void CreateDirectory(SftpClient sftp, string directory)
        {
            if (_dirs.TryGetValue(directory, out _))
                return;
            var parts = new List<string>();
            // Collects the path and its ancestors, e.g. /home/pi/Desktop/Setup, /home/pi/Desktop,
            // /home/pi, /home, stopping at the root, whose length is 1. Reversing the list then
            // puts parents first.
            while (directory.Length > 1)
            {
                parts.Add(directory);
                directory = Path.GetDirectoryName(directory)?.Replace('\\', '/');
            }

            parts.Reverse();
            foreach (var dir in parts)
            {
                _dirs[dir] = true;
                try
                {
                    sftp.ListDirectory(dir);
                }
                catch (Exception _)
                {
                    sftp.CreateDirectory(dir);
                }
            }
        }

        private static string ConstructDir(string root, string dir) => root + "/" + dir.TrimStart('/', '\\').Replace('\\', '/').ToString().TrimEnd('/');

        private static void Callback(IAsyncResult ar)
        {
            var stream = ar.AsyncState as MemoryStream;
            stream.Position = 0;
            new StreamReader(stream).ReadToEnd();
        }
    }

    public class NotSignedException : Exception
    {
    }

    public static class FilesSource
    {
        /// <summary>
        /// Works as an iterator: the package opens on first enumeration and closes when enumeration
        /// ends, and each yielded stream comes from that package. A package that fails verification
        /// throws NotSignedException, and only parts the signatures cover are returned.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, KeyValuePair<Stream, double>>> GetFiles(string sourcePath)
        {
            using var package = Package.Open(sourcePath, FileMode.Open);
            if (!package.CheckSignature())
                throw new NotSignedException();
            var signatures = new PackageDigitalSignatureManager(package).Signatures;
            var all = package.GetParts().OfType<PackagePart>().Where(p => IsSigned(p.Uri, signatures)).ToArray();
            // The progress value is the percentage reached before each part, e.g. 0, 25, 50, 75
            // for four parts.
            var onePercents = 100.0 / all.Length;
            var current = 0.0;
            foreach (var packagePart in all)
            {
                yield return new KeyValuePair<string, KeyValuePair<Stream, double>>(packagePart.Uri.ToString(), new KeyValuePair<Stream, double>(packagePart.GetStream(), current));
                current += onePercents;
            }
        }

        private static bool IsSigned(Uri partUri, IList<PackageDigitalSignature> signatures)
        {
            // A part counts as signed when it is a relationship part, is itself a signature part,
            // or appears in the signed parts of every signature, which requires at least one
            // signature.
            if (PackUriHelper.IsRelationshipPartUri(partUri))
                return true;
            if (signatures.Any(s => PackUriHelper.ComparePartUri(s.SignaturePart.Uri, partUri) == 0))
                return true;
            return signatures.Count > 0 && signatures.All(s => s.SignedParts.Any(u => PackUriHelper.ComparePartUri(u, partUri) == 0));
        }

        public static void CreatePackage(string sourceFolder, string targetFileName)
        {
            using var package = Package.Open(targetFileName, FileMode.Create);
            var allFiles = Directory.EnumerateFiles(sourceFolder, "*.*", SearchOption.AllDirectories);
            foreach (var s in allFiles)
            {
                // Paths containing '#' are skipped, because in a part URI that character would
                // start a fragment.
                if (!s.Contains("#"))
                {
                    // Removing the source folder leaves the relative path, e.g.
                    // C:\dist\Setup\setupPi.sh becomes \Setup\setupPi.sh, and that path names the
                    // part.
                    var partUri = PackUriHelper.CreatePartUri(new Uri(s.Replace(sourceFolder, ""), UriKind.Relative));
                    var partStream = package.CreatePart(partUri, "application/octet-stream", CompressionOption.Maximum).GetStream();
                    using (var fileStream = new FileStream(s, FileMode.Open, FileAccess.Read))
                        fileStream.CopyTo(partStream);
                    package.Flush();
                }
            }

            package.Sign();
        }
    }
}
