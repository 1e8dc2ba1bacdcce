/*
 * Connects or disconnects a profile based on ProfileManager's IsSelected flag rather than a list
 * selection. Connect is enabled when the flagged profile has an instrument and is not active.
 * Disconnect is enabled only for the active profile, with no busy task manager and no instrument
 * stage handling a request. Both Executed handlers write an info log entry before acting.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Profile;

namespace Welnovel.Panel.UI.Pages
{
	public partial class ProfilesPageExternalControl
	{
		public ProfilesPageExternalControl()
		{
			InitializeComponent();
		}
        #region connect
		private void CommandConnectCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Takes the first profile flagged IsSelected; with none, CanExecute stays false.
			var profile = ProfileManager.Instance.Profiles.FirstOrDefault(p => p.IsSelected);
			if( profile == null )
				return;

            e.CanExecute = (profile.Instrument != null) && (ProfileManager.Instance.ActiveProfile != profile);
		}

		private void CommandConnectExecuted(object sender, ExecutedRoutedEventArgs e)
		{
            EventsLogger.Info(this, "Нажали кнопку Подключения");

            var profile = ProfileManager.Instance.Profiles.FirstOrDefault(p => p.IsSelected);
			if( profile == null )
				return;

			ProfileManager.Instance.Connect(profile);
		}
        #endregion

        #region disconnect
        private void CommandDisconnectCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var profile = ProfileManager.Instance.Profiles.FirstOrDefault(p => p.IsSelected);
            if (profile == null)
                return;

            // The instrument null check comes before the IMultipleStartInstrument cast, so &&
            // skips the stage check when there is no instrument.
            e.CanExecute = (ProfileManager.Instance.ActiveProfile == profile) && (profile.TaskManagers.All(tm => !tm.IsBusy) && profile.Instrument != null &&
              ((IMultipleStartInstrument)profile.Instrument).Stage.All(s => s != InstrumentStage.BusyWithHandlingRequest));
        }

        private void CommandDisconnectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            EventsLogger.Info(this, "Нажали кнопку Отключения");

            // Takes no profile argument; this handler relies on the CanExecute rules above to gate
            // when it can be invoked.
            ProfileManager.Instance.Disconnect();
        }
        #endregion
    }
}
