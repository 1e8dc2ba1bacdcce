/*
 * Scans the panel UI log files under the logger root and lazily yields the session id text found
 * in each. Files with no id, or that fail to read, are skipped; read failures are logged.
 */
using System.Collections.Generic;
using System.IO;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.ViewModel
{
    public static class Panel2Helper
    {
        private const string WcfId = "WcfSessionId=";
        public static IEnumerable<string> GetActiveWcfSessionId()
        {
            var folder = Path.Combine(Welnovel.Logger.LogManager.RootPath, "Welnovel.Panel.UI");
            // The folder is enumerated outside the try, so a missing folder throws to the caller
            // during iteration.
            foreach (var file in Directory.EnumerateFiles(folder, "*.log"))
            {
                string session = null;
                try
                {
                    string content;
                    // FileShare.ReadWrite lets a file be read while another process still has it
                    // open for writing.
                    using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var streamReader = new StreamReader(fileStream))
                    {
                        content = streamReader.ReadToEnd();
                    }
                    var ind = content.IndexOf(WcfId, System.StringComparison.OrdinalIgnoreCase);
                    // The test is ind > 0, so a marker at index 0 counts as not found; only the
                    // first marker in a file is used.
                    if (ind > 0)
                    {
                        ind += WcfId.Length;
                        var ind2 = content.IndexOf("}", ind, System.StringComparison.OrdinalIgnoreCase);
                        if (ind2 > ind)
                        {
                            // The slice runs from just after the marker through the closing brace,
                            // e.g. "WcfSessionId={abc}" yields "{abc}".
                            session = content.Substring(ind, ind2 - ind + 1);
                        }
                    }
                }
                catch (System.Exception ex) { StaticLog.Log(ex); }
                if (string.IsNullOrEmpty(session)) continue;
                yield return session;
            }
        }
    }
}
