/*
 * Runs power and shutdown commands on the connected instrument of the active profile from a lazily
 * created singleton page. GetInstrument is the shared entry point: it returns null when there is
 * no active profile, no instrument, or an instrument that is not connected, and each handler then
 * casts the result to the capability interface it needs. CanExecute handlers decide by that
 * capability and by whether the instrument reports itself as LC. Execute handlers ask for
 * confirmation, log, send the command, then execute GlobalCommands.NavigateToState. Reset drops
 * the singleton so that the next Instance read builds a new page.
 */
namespace Welnovel.Panel.UI.Pages {
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Welnovel.Converter.Logger;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Helpers;
	using Welnovel.Panel.Common.Primitives.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Profile;
    using Properties;
    using Helpers;
    using TaskManager.UI.UserControls;
    using UI.Common;

    /// <summary>
    /// Interaction logic for PowerPage.xaml
    /// </summary>
    public partial class PowerPage : IPanelPage {
        /// <summary>
        /// Singleton backing field; it is cleared by Reset.
        /// </summary>
        private static PowerPage _instance;

        public PowerPage() {
            InitializeComponent();
        }

        public static PowerPage Instance {
            // The page is created on the first read and created again on the first read after
            // Reset.
            get { return _instance ?? (_instance = new PowerPage()); }
        }

        #region IPanelControl Members

        public FrameworkElement ExternalControl {
            get { return null; }
        }

        public string CurrentHelpKey {
            get { return "Power"; }
        }

        public void Reset() {
            // DataContext is cleared asynchronously on the UI thread while the field is cleared at
            // once, so a new Instance can exist before the old page's DataContext is null.
            PanelThreadHelper.BeginInvoke(() => { DataContext = null; });
            _instance = null;
        }

        #endregion

        private static IInstrument2 GetInstrument() {
            if (ProfileManager.Instance.ActiveProfile == null)
                return null;

            var instrument = ProfileManager.Instance.ActiveProfile.Instrument;
            return instrument != null && instrument.IsConnected ? instrument : null;
        }

        #region Commands

        #region Cooling
        /// <summary>
        /// Starts disabled so that every early return leaves the command off.
        /// </summary>
        private void CommandCoolingCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            var instrument = GetInstrument();
            if (instrument == null)
                return;

            if (!instrument.IsConnected) 
                return;

            // LC не имеет колонки.
            var lc = instrument as ILcSupport;
            // Instruments that do not implement ILcSupport, or that report IsLc false, can cool;
            // an LC instrument cannot.
            e.CanExecute = lc == null || !lc.IsLc;
        }

        private void CommandCoolingExecuted(object sender, ExecutedRoutedEventArgs e) {
            var instrument = GetInstrument();
            if (instrument == null)
                return;

            // The instrument captured before the dialog is the one cooled, even if the profile
            // changes while the dialog is open.
            ContentHostingService.Confirm(Properties.Resources.GlobalCommands_CoolingOn, () => {
                EventsLogger.Info(this, "Выполняю команду Охлаждение");
                instrument.Cooling();
                GlobalCommands.NavigateToState.Execute(null);
            });
        }
        #endregion

        #region MSD Stop
        private void CommandMSDStopCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            var instrument = GetInstrument() as IMsdSupport;
            if (instrument == null)
                return;

            // Requires both IMsdSupport and an MSD that the instrument reports as present.
            e.CanExecute = instrument.IsMsdPresent;
        }

        private void CommandMSDStopExecuted(object sender, ExecutedRoutedEventArgs e) {
            var instrument = GetInstrument() as IMsdSupport;
            if (instrument == null)
                return;

            ContentHostingService.Confirm(Properties.Resources.PowerPage_CommandMSDStopExecuted, () => {
                EventsLogger.Info(this, "Выполняю команду Остановка МСД");
                instrument.MsdProcessor.StopMsd();
                GlobalCommands.NavigateToState.Execute(null);
            });
        }
        #endregion

        #region Pump Stop
        private void CommandPumpStopCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            var instrument = GetInstrument() as ILcSupport;
            // Enabled only for an LC instrument with no stage in Analysis; the cast back to
            // IInstrument2 holds because GetInstrument returns that type.
            e.CanExecute = instrument != null
                && instrument.IsLc  // Только LC.
                && ((IInstrument2)instrument).Stage.All(s => s != InstrumentStage.Analysis);
        }

        private void CommandPumpStopExecuted(object sender, ExecutedRoutedEventArgs e) {
            var instrument = GetInstrument() as ILcSupport;
            if (instrument == null)
                return;

            ContentHostingService.Confirm(Properties.Resources.PowerPage_CommandPumpStopExecuted, () => {
                EventsLogger.Info(this, "Выполняю команду Остановка насоса");
                instrument.Stop();
                GlobalCommands.NavigateToState.Execute(null);
            });
        }
        #endregion

        #region Sleep
        private void CommandSleepCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // LC не имеет такой функции.
            var lc = GetInstrument() as ILcSupport;
            // With no connected instrument, lc is null and the command is enabled; Execute then
            // finds no IPowerSupport and does nothing. The same holds for Switch Off.
            e.CanExecute = lc == null || !lc.IsLc;
        }

        private void CommandSleepExecuetd(object sender, ExecutedRoutedEventArgs e) {
            var instrument = GetInstrument() as IPowerSupport;
            if (instrument == null)
                return;

            ContentHostingService.Confirm(Properties.Resources.PowerPage_CommandSleepExecuetd, () => {
                EventsLogger.Info(this, "Выполняю команду Сон");
                // The wake-up time comes from the application settings.
                instrument.Sleep(Settings.Default.WakeUpTime);
                GlobalCommands.NavigateToState.Execute(null);
            });
        }
        #endregion

        #region Reboot
        private void CommandRebootCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // Enabled only when the connected instrument implements IRebootSupport.
            e.CanExecute = GetInstrument() is IRebootSupport;
        }

        private void ComamndRebootExecuted(object sender, ExecutedRoutedEventArgs e) {
            var instrument = GetInstrument() as IRebootSupport;
            if (instrument == null)
                return;

            // Reboot and Switch Off confirm through MessageHelper.Confirm with Ph.P(), whereas the
            // other commands use ContentHostingService.Confirm.
            MessageHelper.Confirm(Properties.Resources.PowerPage_RebootChromatograph, Ph.P(), () => {
                EventsLogger.Info(this, "Выполняю команду Перезагрузка");

                instrument.Reboot();
                GlobalCommands.NavigateToState.Execute(null);
            });
        }
        #endregion

        #region Switch Off
        private void CommandSwitchOffCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // LC не имеет такой функции.
            var lc = GetInstrument() as ILcSupport;
            e.CanExecute = lc == null || !lc.IsLc;
        }

        private void CommandSwitchOffExecuted(object sender, ExecutedRoutedEventArgs e) {
            var instrument = GetInstrument() as IPowerSupport;
            if (instrument == null)
                return;

            MessageHelper.Confirm(Properties.Resources.PowerPage_SwitchOffChromatograph, Ph.P(), () => {
                EventsLogger.Info(this, "Выполняю команду ВЫКЛЮЧЕНИЕ");
                // The command is sent with a false argument.
                instrument.SwitchOff(false);
                GlobalCommands.NavigateToState.Execute(null);
            });
        }
        #endregion
        #endregion

    }
}
