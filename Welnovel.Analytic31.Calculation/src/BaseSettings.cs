using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Calculation
{
    /// <summary>
    /// Settings of a calculation extension: the chosen chromatogram groups (SelectionInfo), the id of
    /// the calculation they belong to and how they are edited.
    /// </summary>
    public abstract class BaseSettings : SelectionInfo, INotifyPropertyChanged
    {
        public abstract SettingsType SettingsType { get; }

        /// <summary>
        /// Id of the calculation (ICalculation.Id) these settings belong to.
        /// </summary>
        public abstract string IdCalculation { get; }

        /// <summary>
        /// Prefix of the storage keys of these settings.
        /// </summary>
        [Browsable(false)]
        public string SettingsId
        {
            get { return IdCalculation; }
        }

        /// <summary>
        /// Registers the stored properties of these settings in the storage under SettingsId.
        /// </summary>
        public void RegisterIn(UniversalStorage storage)
        {
            storage.RegisterObject(this, SettingsId);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
