/*
 * Puts text on the clipboard by writing it to a temporary UTF-16 file and running "cmd /c clip"
 * with that file as input in a hidden window. Failures are returned as an Exception instead of
 * being thrown. The temporary file is deleted afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Welnovel.Analytic31.CommonClasses
{
    public static class VerySafeClipboardUtils
    {
        public static Exception SafeSetText(string value)
        {
            var tmp = Path.GetTempFileName();
            try
            {
                File.WriteAllText(tmp, value, UnicodeEncoding.Unicode);
                var arguments = String.Format("/c clip < \"{0}\"", tmp);
                var exitCode = RunProcess(CreateProcess("cmd", arguments));
                // A nonzero exit code is reported as a returned exception.
                if (exitCode != 0)
                    return new Exception("SafeSetText fails exitCode=" + exitCode);
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
            finally
            {
                try
                {
                    // Deletion errors are ignored, so cleanup cannot replace the result.
                    File.Delete(tmp);
                }
                catch (Exception)
                {
                }
            }
        }

        private static Process CreateProcess(string path, string arguments, bool subscribe = true)
        {
            return new Process
            {
                StartInfo =
                    {
                        FileName = path,
                        Arguments = arguments,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                    }
            };
        }

        private static int RunProcess(Process process, int maxTime = 2000)
        {
            process.Start();
            // WaitForExit returns false after maxTime milliseconds. Reading ExitCode of a running
            // process then throws InvalidOperationException, which SafeSetText catches and
            // returns.
            process.WaitForExit(maxTime);
            return process.ExitCode;
        }
    }

}
