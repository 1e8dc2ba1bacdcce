/*
 * Logs each start channel's stage and elapsed time every three seconds while the active profile's
 * instrument is connected.
 */
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Profile;

namespace Welnovel.Panel.UI.Helpers
{
    public static class StageWatcher
    {
        private static readonly ProfileManager ProfileManager = ProfileManager.Instance;

        /// <summary>
        /// Held in a static field so the timer stays referenced and keeps firing.
        /// </summary>
        private static Timer _timer;
        public static void Run()
        {
            _timer = new Timer(Watch);
            _timer.Change(0, 3000);
        }

        private static void Watch(object state)
        {
            // Exceptions are swallowed, so a failed read only skips that tick.
            try
            {
                var profile = ProfileManager.ActiveProfile;
                if (profile == null) return;

                var instrument = profile.Instrument;
                if (instrument == null || !instrument.IsConnected) return;
              
                for (int i = 0; i < instrument.StartChannelsCount; i++)
                {
                    // Channels are logged 1-based with minutes to two decimals, e.g. index 0 at 90
                    // seconds is logged as channel 1 with 1.50.
                    EventsLogger.Info("Stage", "СТАРТ-{2} : {0} - {1:F2}", instrument.Stage[i], instrument.Time[i].TotalMinutes, i + 1);
                }
            }
            catch
            {
                
            }
        }
    }
}
