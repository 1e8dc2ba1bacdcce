/*
 * Abstract base for transmitter data providers. Subclasses supply the settings control, the
 * serialized settings text, the current value and initialization. The base owns the DataChanged
 * and SettingsChanged events, which subclasses raise through the two protected helpers with empty
 * event args.
 */
using System;
using System.Windows.Controls;

namespace Welnovel.AnalogTransmitter.DataProvider
{
    [Serializable]
    public abstract class Provider : Helpers.NotifyPropertyChanged, ITransmitterDataProvider
    {
        #region Implementation of ITransmitterDataProvider

        public abstract UserControl Presenter { get; }

        public abstract string Settings { get; set; }

        public abstract double GetDataItem();

        public abstract void Initialize();

        /// <summary>
        /// Raising does nothing when no handler is attached, so subclasses may call it before
        /// anyone subscribes.
        /// </summary>
        protected void RaiseDataChanged()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }

        public event EventHandler DataChanged;

        protected void RaiseSettingsChanged()
        {
            if (SettingsChanged != null)
                SettingsChanged(this, EventArgs.Empty);
        }
        public event EventHandler SettingsChanged;

        #endregion
    }
}
