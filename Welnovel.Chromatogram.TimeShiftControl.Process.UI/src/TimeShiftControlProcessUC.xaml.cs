/*
 * A WPF user control that exposes Settings and Items as change-notifying properties, so bindings
 * refresh whenever either one is replaced; the constructor fills Items with ten resource-formatted
 * strings after the XAML loads.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.TimeShiftControl.Process.UI.Properties;

namespace Welnovel.Chromatogram.TimeShiftControl.Process
{
    public partial class TimeShiftControlProcessUC : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private TimeShiftControlProcessSettings _settings;
        public TimeShiftControlProcessSettings Settings
        {
            get { return _settings; }
            set { _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        private List<string> _items;

        public List<string> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first keeps the null check and the call on the same
            // delegate, even if a subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public TimeShiftControlProcessUC()
        {
            InitializeComponent();

            var list = new List<string>();
            // Produces exactly ten entries, for indexes 0 through 9.
            for (var index = 0; index < 10; index++)
            {
                list.Add(string.Format(UI.Properties.Resources.TimeShiftControlProcessUC_TimeShiftControlProcessUC_Число__0_, index));
            }
            // Assigning through the property raises PropertyChanged, so bindings set up in
            // InitializeComponent pick up the list.
            Items = list;
        }
    }
}
