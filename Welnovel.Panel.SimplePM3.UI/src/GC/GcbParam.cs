/*
 * Holds one editable row of the GcbIsoBar list: speed, consumption, time, a format string and a
 * description. Each setter goes through SetProperty from NotifyPropertyChanged, so views bound to
 * a row can be told when a value changes.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.SimplePM3.UI.Properties;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    public class GcbParam : NotifyPropertyChanged
    {
        private double _speed;

        private double _consumption;

        private double _time;

        /// <summary>
        /// Text format for the row's numbers. A row added through GcbIsoBar's add handler leaves it
        /// null until something assigns it.
        /// </summary>
        private string _format;

        private string _description;

        public double Speed
        {
            get { return _speed; }
            set
            {
                this.SetProperty(ref this._speed, value);
            }
        }

        public double Consumption
        {
            get { return _consumption; }
            set
            {
                this.SetProperty(ref this._consumption, value);
            }
        }

        public double Time
        {
            get { return _time; }
            set
            {
                this.SetProperty(ref this._time, value);
            }
        }

        public string Format
        {
            get
            {
                return this._format;
            }

            set
            {
                this.SetProperty(ref this._format, value);
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                this.SetProperty(ref this._description, value);
            }
        }
    }
}
