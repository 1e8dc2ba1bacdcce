/*
 * Mirrors MSD auto-tune queue progress in one shared MsdDiagnosticsControl. SetupDiagnosticsEvents
 * hooks QueueExecutor progress and the tune-close event. Each progress callback is moved to the UI
 * thread, where it opens, fills, updates or closes the control and refreshes
 * ProgressHelper.Percents. A completed ReportTune also saves the tune and reloads the active MSD
 * instrument's settings.
 */
using System;
using System.Linq;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.AutoTune.Tests;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.UI.Controls;
using Welnovel.Panel.UI.Common;

namespace Welnovel.Panel.UI.Helpers
{
    static class MsdDiagnosticsHelper
    {
        /// <summary>
        /// One instance is reused across runs, and its Items are cleared at the start of each
        /// queue.
        /// </summary>
        public static readonly MsdDiagnosticsControl Control = new MsdDiagnosticsControl();
        public static void SetupDiagnosticsEvents()
        {
            QueueExecutor.Instance.OnProgress += OnProgress;

            MsdTuneHelper.OnClose += () => Control.Close();
        }

        static void OnProgress(QueueState state, IQueueItem<QueueState> item, int number, QueueItemPhase phase)
        {
            PanelThreadHelper.BeginInvoke(() =>
            {
                var qi = item as QueueItem;

                switch (phase)
                {
                    case QueueItemPhase.Starting:
                        // int.MinValue with no QueueItem marks the start of the queue: the list is
                        // reset, the control is shown, and the percentage is left unchanged.
                        if (number == int.MinValue && qi==null)
                        {
                            Control.Items.Clear();
                            ContentHostingService.Show(Control);
                            return;
                        }

                        // int.MaxValue closes the control for non-interactive runs. Processing
                        // then continues, so a QueueItem with that number is still added.
                        if (number == int.MaxValue && !state.IsInteractive)
                            Control.Close();

                        if (qi == null)
                            return;

                        var ic = new DiagnosticsItem
                        {
                            Name = qi.Name,
                            Number = number,
                            Phase = phase
                        };

                        Control.Items.Add(ic);
                        ic.Phase = phase;

                        break;
                    case QueueItemPhase.Completed:
                        UpdateItem(number, item as QueueItem, phase);

                        // The tune is saved and copied to Flash, and the processor's settings and
                        // mode control are refreshed only when the active instrument implements
                        // IMsdSupport.
                        if (item is ReportTune)
                        {
                            state.Msd.Tunes.Save(state.Tune, true);
                            state.Msd.Flash.Tune = state.Tune;

                            var profile = ProfileManager.Instance.ActiveProfile;
                            var imsd = (profile != null) ? profile.Instrument as IMsdSupport : null;
                            if (imsd != null)
                            {
                                imsd.MsdProcessor.FillSettings();
                                imsd.MsdProcessor.ResetModeControl();
                            }
                        }

                        break;
                    case QueueItemPhase.Faulted:
                        UpdateItem(number, item as QueueItem, phase);

                        break;
                    default:
                        // Any other phase throws inside the UI-thread callback, not back into the
                        // queue executor.
                        throw new ArgumentOutOfRangeException("phase", phase, null);
                }

                // The floating-point factor avoids integer division, so item 3 of 12 default items
                // gives 25.
                ProgressHelper.Percents = 100.0 * number / ReportTest.DefaultQueueItems.Count();
            });
        }

        static void UpdateItem(int number, QueueItem item, QueueItemPhase phase)
        {
            if (item == null)
                return;

            // Items are matched by number, and a number never added or a non-QueueItem argument
            // leaves the list unchanged.
            var i = Control.Items.FirstOrDefault(j => j.Number == number);

            if (i == null)
                return;

            i.Phase = phase;
        }
    }
}
