/*
 * Keeps one shared settings holder, created on first read of Instance, whose Settings value is
 * replaced through the base class's SetProperty under the name "Settings".
 */
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace AS2MOld
{
    public class SettingsHost : NotifyPropertyChanged
    {
        /// <summary>
        /// Private, so Instance is the only way to obtain a holder.
        /// </summary>
        private SettingsHost() {
        }

        private static SettingsHost _instance;

        /// <summary>
        /// The instance is created on first access, without a lock.
        /// </summary>
        public static SettingsHost Instance
        {
            get { return _instance ?? (_instance = new SettingsHost()); }
        }

        /// <summary>
        /// Stays null until something assigns Settings.
        /// </summary>
        private Settings _settings;

        public Settings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                SetProperty(ref _settings, value, "Settings");
            }


        }
    }
}
