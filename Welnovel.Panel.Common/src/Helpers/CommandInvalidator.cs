/*
 * Holds one process-wide callback for Raise; each registration replaces the last, and null
 * installs a no-op so Raise needs no check.
 */
using System;

namespace Welnovel.Panel.Common.Helpers
{
    public static class CommandInvalidator
    {
        public static void RegisterInvalidator(Action invalidate)
        {
            _invalidate = invalidate ?? (() => { });
        }

        public static void Raise()
        {
            _invalidate();
        }

        #region Implement


        private static Action _invalidate = (() => { });


        #endregion
    }
}
