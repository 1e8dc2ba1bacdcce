/*
 * Relays chromatogram created, changed and removed events, each with an optional comment, to a
 * single delegate that can be set once. Until it is set, these calls do nothing.
 */
using System;

namespace Welnovel.Analytic31.CommonClasses
{
    public static class ProjectJournal
    {
        private static Action<string, ProjectJournalAction, string> _chromatogramActionDelegate;
        public static void ChromatogramCreated(string chromatogramId, string comment = null)
        {
            InternalChromatogramAction(chromatogramId, ProjectJournalAction.Created, comment);
        }

        public static void ChromatogramChanged(string chromatogramId, string comment = null)
        {
            InternalChromatogramAction(chromatogramId, ProjectJournalAction.Changed, comment);
        }

        public static void ChromatogramRemoved(string chromatogramId, string comment = null)
        {
            InternalChromatogramAction(chromatogramId, ProjectJournalAction.Removed, comment);
        }

        public static Action<string, ProjectJournalAction, string> ChromatogramActionDelegate
        {
            get { return _chromatogramActionDelegate; }
            set
            {
                // Setting it again while it holds a delegate throws; while it is null it can be
                // set, including to null.
                if (_chromatogramActionDelegate != null)
                {
                    throw new Analytic31Exception("ChromatogramActionDelegate");
                }
                _chromatogramActionDelegate = value;
            }
        }

        private static void InternalChromatogramAction(string chromatogramId, ProjectJournalAction action,
            string comment)
        {
            // The delegate is read once into a local, so the null check and the call use the same
            // value.
            var del = ChromatogramActionDelegate;
            if (del == null)
            {
                return;
            }
            del(chromatogramId, action, comment);
        }
    }
}
