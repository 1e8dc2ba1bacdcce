/*
 * Runs an external program with no window and sends each non-empty line from its standard output
 * or standard error to a single callback. The process starts inside the private constructor, which
 * is reached only through Start, and both streams are read asynchronously from then on. Kill ends
 * the process if it is still running.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Browser
{
    public class ProcessExecutor
    {
        private readonly Process _process;
        private readonly Action<string> _output;

        private void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Lines arrive from both streams on background threads, so the callback may run off
            // the UI thread. Empty lines and the null that marks the end of a stream are skipped.
            if (_output != null && String.IsNullOrEmpty(e.Data) == false)
            {
                _output(e.Data);
            }
        }

        private ProcessExecutor(string filename, string arguments, Action<string> output)
        {
            // Console programs write in the OEM code page, so decoding with it keeps non-ASCII
            // output readable.
            var textEncoding = Encoding.GetEncoding(CultureInfo.CurrentUICulture.TextInfo.OEMCodePage);

            _output = output;
            _process = new Process
            {
                StartInfo = new ProcessStartInfo(filename, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    StandardOutputEncoding = textEncoding,
                    StandardErrorEncoding = textEncoding,
                    CreateNoWindow = true
                }
            };
            _process.OutputDataReceived += OnDataReceived;
            _process.ErrorDataReceived += OnDataReceived;
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        public void Kill()
        {
            if (_process.HasExited)
            {
                return;
            }
            // The process can exit between the HasExited check and this call, so any failure from
            // Kill is swallowed.
            try
            {
                _process.Kill();
            }
            catch
            {
            }
        }

        public static ProcessExecutor Start(string filename, string arguments, Action<string> output)
        {
            return new ProcessExecutor(filename, arguments, output);
        }
    }
}
