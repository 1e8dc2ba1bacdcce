/*
 * Static hub: CloseControl raises OnClose for any subscribed handlers; without subscribers nothing
 * happens.
 */
using System;

namespace Welnovel.Panel.Common.Helpers
{
    public static class MsdTuneHelper
    {
        public static void CloseControl()
        {
            var onClose = OnClose;
            if (onClose != null) onClose();
        }
        public static event Action OnClose;
    }
}
