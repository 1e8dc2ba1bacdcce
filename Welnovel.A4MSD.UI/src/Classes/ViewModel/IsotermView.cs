/*
 * Wraps one isoterm for editing. Each setter writes to the isoterm, runs Validation.MakeValid
 * against the config and then raises a change notification. The handler passed to the constructor
 * is subscribed to that notification, which lets the owning direct-input view model hear every
 * edit. Bindings read back the value after validation.
 */
using System.ComponentModel;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.UI.Classes.ViewModel
{
    public class IsotermView: BaseViewModel
    {
        private readonly Isoterm _;
        private readonly MSConfig _config;

        public IsotermView(Isoterm isoterm, MSConfig config, PropertyChangedEventHandler handler)
        {
            _ = isoterm;
            _config = config;
            this.PropertyChanged += handler;
        }

        private void MakeValid()
        {
            Validation.MakeValid(_config, _);
        }

        /// <summary>
        /// Exposes the wrapped instance so owners can match wrappers to model objects.
        /// </summary>
        public Isoterm Isoterm
        {
            get
            {
                return _;
            }
        }

        public double Value
        {
            get
            {
                return _.Value;
            }
            set
            {
                _.Value = value;
                MakeValid();
                OnPropertyChanged("Value");
            }
        }

        public double Time
        {
            get
            {
                return _.Time;
            }
            set
            {
                _.Time = value;
                MakeValid();
                OnPropertyChanged("Time");
            }
        }

        public double Speed
        {
            get
            {
                return _.Speed;
            }
            set
            {
                _.Speed = value;
                MakeValid();
                OnPropertyChanged("Speed");
            }
        }
    }
}
