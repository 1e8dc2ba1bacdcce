/*
 * Holds one configured export column and raises PropertyChanged on every property assignment, even
 * when the value is unchanged.
 */
using System.ComponentModel;

namespace Export2ExcelStream
{
    public class ExportParam : INotifyPropertyChanged
    {
        private string _type;
        private string _name;
        private string _header;
        private string _value;
        private string _extra;

        /// <summary>
        /// Selects the case in SetDataToRow; "date" entries produce no column.
        /// </summary>
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                OnPropertyChanged("Header");
            }
        }

        /// <summary>
        /// Depending on Type, holds "peak|channel", a date format for sampleDate, or a numeric time
        /// for channelTime.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Depending on Type, names the raw channel, the formula value suffix, or the
        /// combine-results key.
        /// </summary>
        public string Extra
        {
            get { return _extra; }
            set
            {
                _extra = value;
                OnPropertyChanged("Extra");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means a subscriber removed on another thread between the
            // check and the call can't cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
