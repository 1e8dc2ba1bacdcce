/*
 * One search hit: the library and stored peak that matched, and the score DMDLibrary.Find compared
 * against its threshold. ShowInGraph is the only member that can change after construction. It
 * raises PropertyChanged on every set, even when the value stays the same.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public class DMDFoundResult : INotifyPropertyChanged
    {
        private bool _showInGraph;

        public bool ShowInGraph
        {
            get { return _showInGraph; }
            set
            {
                _showInGraph = value;
                OnPropertyChanged("ShowInGraph");
            }
        }

        public DMDLibrary Library { get; private set; }
        public DMDPeak Peak { get; private set; }
        public double Overlap { get; private set; }

        public DMDFoundResult(DMDLibrary library, DMDPeak peak, double overlap)
        {
            Library = library;
            Peak = peak;
            Overlap = overlap;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
