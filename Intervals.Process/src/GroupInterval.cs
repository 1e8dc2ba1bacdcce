namespace Intervals
{
    using System.ComponentModel;

    /// <summary>
    /// One time window of a detector whose peaks are folded into the base peak Name; Area
    /// collects their areas during a run. Stored in IntervalsSettings.GroupIntervals.
    /// </summary>
    public class GroupInterval : INotifyPropertyChanged
    {
        private string _name;
        private string _detector;
        private double _begin;
        private double _end;

        public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }

        public string Detector { get { return _detector; } set { _detector = value; OnPropertyChanged("Detector"); } }

        public double Begin { get { return _begin; } set { _begin = value; OnPropertyChanged("Begin"); } }

        public double End { get { return _end; } set { _end = value; OnPropertyChanged("End"); } }

        [System.Xml.Serialization.XmlIgnore]
        public double Area { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
