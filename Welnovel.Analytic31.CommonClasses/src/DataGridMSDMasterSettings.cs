/*
 * Bindable colouring switch with Min and Max bounds, defaulting to on, 30 and 70, which
 * UniversalStorage persists under the id given to Register.
 */
using System.ComponentModel;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public class DataGridMSDMasterSettings : BasePropertyChanged, IRegisterable
    {
        private bool _isColor = true;
        private double _min = 30;
        private double _max = 70;

        public bool IsColor
        {
            get { return _isColor; }
            set
            {
                _isColor = value;
                OnPropertyChanged("IsColor");
            }
        }

        public double Min
        {
            get { return _min; }
            set
            {
                _min = value;
                OnPropertyChanged("Min");
            }
        }

        public double Max
        {
            get { return _max; }
            set
            {
                _max = value;
                OnPropertyChanged("Max");
            }
        }

        [Localizable(false)]
        public void Register(UniversalStorage storage, string id)
        {
            // Keys are the id followed by the property name. The setters cast the stored object
            // back, so a value of another type throws InvalidCastException.
            storage.Register(id + "IsColor", () => IsColor, a => IsColor = (bool)a);
            storage.Register(id + "Min", () => Min, a => Min = (double)a);
            storage.Register(id + "Max", () => Max, a => Max = (double)a);
        }
    }
}
