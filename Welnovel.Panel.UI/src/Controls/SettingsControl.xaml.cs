/*
 * Reacts to settings check boxes: one that unlocks or restarts the active profile's instrument,
 * and one that copies the forced chart drawing setting.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Profile;
using Welnovel.UI.Chart;
using CheckBox = System.Windows.Controls.CheckBox;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Логика взаимодействия для SettingsControl.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SettingsControl
    {
        public SettingsControl() { InitializeComponent(); }

        /// <summary>
        /// Does nothing unless there is an active profile with a connected instrument.
        /// </summary>
        private void PassportChecked(object sender, RoutedEventArgs e)
        {
            var box = sender as CheckBox;
            if (box == null)
                return;

            var profile = ProfileManager.Instance.ActiveProfile;

            if (profile == null || !profile.Instrument.IsConnected)
                return;

            if (box.IsChecked != true)
            {
                // Unchecking unlocks channels numbered from 1 up to StartChannelsCount, for
                // example 1, 2 and 3 for three start channels. This happens only if the instrument
                // supports unlocking.
                var unlock = profile.Instrument as IPassportPermition;

                if (unlock == null)
                    return;

                for (var i = 0; i < profile.Instrument.StartChannelsCount; i++)
                    unlock.Unlock(i + 1);
                return;
            }

            // Instruments that do not implement IMultipleStartInstrument are skipped. If any stage is
            // stopped, method 0 is run.
            var multiple = profile.Instrument as IMultipleStartInstrument;
            if (multiple != null && multiple.Stage.Any(s => s == InstrumentStage.Stop))
                multiple.RunMethod(0);
        }

        /// <summary>
        /// Reads the stored ForceGraph setting, not the sender's check state, and copies it into
        /// BitmapCanvas.IsForceDrawImage.
        /// </summary>
        private void ForceChartChecked(object sender, RoutedEventArgs e) { BitmapCanvas.IsForceDrawImage = Panel.UI.Properties.Settings.Default.ForceGraph; }
    }
}
