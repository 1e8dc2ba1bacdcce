/*
 * Holds one keyed formula string plus the chromatogram it belongs to. Setting Value raises
 * PropertyChanged, while SetValue changes the string silently. The chromatogram is excluded from
 * XML serialization, and the event field is marked NonSerialized.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.FormulaCalculator.Process
{
    public class StoredFormula: INotifyPropertyChanged
    {
        private string _value;

        public int Key { get; set; }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public void SetValue(string value)
        {
            // No PropertyChanged is raised here, so loading saved data does not trigger another
            // save.
            _value = value;
        }

        [XmlIgnore]
        public Model.Chromatogram Chromatogram { get; private set; }

        public void SetChromatogram(Model.Chromatogram chromatogram)
        {
            Chromatogram = chromatogram;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
