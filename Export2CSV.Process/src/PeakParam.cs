/*
 * Describes one exportable peak column: its identifier, display name, export flag and optional
 * number format. Each setter raises PropertyChanged so that bound views see edits.
 */
using System.ComponentModel;

namespace Export2CSV
{
    public class PeakParam : INotifyPropertyChanged
    {
        private string _id;
        private bool _isExport;
        private string _name;
        private string _format;

        public string Id
        {
            get { return _id; }
            // Every setter assigns and notifies even when the new value equals the old one. The
            // event argument is the literal property name, which must stay in step with the
            // property.
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public bool IsExport
        {
            get { return _isExport; }
            set
            {
                _isExport = value;
                OnPropertyChanged("IsExport");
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

        public string Format
        {
            get { return _format; }
            set
            {
                _format = value;
                OnPropertyChanged("Format");
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps it from becoming null between the check and the
            // call if the last subscriber detaches on another thread.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
