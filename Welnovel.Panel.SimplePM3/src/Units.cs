/*
 * A bindable set of the instrument's pressure, vacuum and temperature unit names, each paired with
 * an integer index.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.SimplePM3
{
    public class Units : NotifyPropertyChanged, IInstrumentUnits
    {
        #region Notification properties

        private string _pressure;
        public string Pressure
        {
            get { return _pressure; }
            set { SetProperty(ref _pressure, value, "Pressure"); }
        }

        /// <summary>
        /// The Index properties are plain auto-properties and raise no change notification, unlike
        /// the string properties beside them.
        /// </summary>
        public int PressureIndex{ get; set; }

        /// <summary>
        /// Public so that listeners can compare a PropertyChanged name against it instead of
        /// repeating the literal.
        /// </summary>
        public const string VacuumPropertyName = "Vacuum";

        private string _vacuum;
        public string Vacuum
        {
            get { return _vacuum; }
            set { SetProperty(ref _vacuum, value, VacuumPropertyName); }
        }

        public int VacuumIndex{ get; set; }

        private string _temperature;
        public string Temperature
        {
            get { return _temperature; }
            set { SetProperty(ref _temperature, value, "Temperature"); }
        }

        public int TemperatureIndex { get; set; }
        #endregion Notification properties
    }
}
