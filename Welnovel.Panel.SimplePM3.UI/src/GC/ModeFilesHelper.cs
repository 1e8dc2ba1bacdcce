/*
 * Lists the choices for a mode selector: a fixed "no" entry first, then the owner's stored files.
 * A selected index of 0 therefore means none, and index 1 picks the first stored file. An owner
 * without save-mode support or stored files gives only the first entry.
 */
using System.Collections.Generic;

using Welnovel.Panel.Common;
using Welnovel.Panel.SimplePM3.UI.Properties;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    internal static class ModeFilesHelper
    {
        public static IEnumerable<string> GetFiles(Param param)
        {
            yield return Resources.ModeSelectorControl_No;
            var owner = param.Owner as IInstrumentSaveModeSupport;
            if (owner == null) yield break;
            if (owner.StoredFiles == null) yield break;
            foreach (var item in owner.StoredFiles)
                yield return item;
        }
    }
}
