/*
 * Turns a chromatogram's channels into a list of named check boxes and keeps a settings string in
 * step with them. The constructor reads the settings' Channels text to decide which entries start
 * checked, then subscribes to each entry. From then on, any IsChecked change rebuilds that text
 * from all checked names, in list order.
 */
namespace Welnovel.Chromatogram.DriftCompensation.Process.UI
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;

    public class CheckableChannel : NotifyPropertyChanged
    {
        private string _name;
        private bool _isChecked;

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {               
                SetProperty(ref _name, value, "Name");               
            }
        }
 
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }

            set
            {               
                SetProperty(ref _isChecked, value, "IsChecked");
            }
        }
    }

    public class CheckableChannels : List<CheckableChannel>
    {
        private readonly DriftCompensationSettings _settings;

        public CheckableChannels(IEnumerable<Channel> channels, DriftCompensationSettings settings)
        {
            this._settings = settings;

            // The two characters are split on separately, so "A; B" yields "A", "", "B", and each
            // channel name is matched exactly against these pieces.
            var checkedChannels = settings.Channels.Split("; ".ToCharArray());

            foreach (var channel in channels)
            {
                var ch = new CheckableChannel
                             {
                                 Name = channel.Name,
                                 IsChecked = checkedChannels.Contains(channel.Name)
                             };
                // Subscribing only after the initializer has run keeps the starting IsChecked
                // values from writing back into the settings.
                ch.PropertyChanged += ChannelPropertyChanged;
                this.Add(ch);
            }
        }

        private void ChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsChecked")
            {
                return;
            }

            this._settings.Channels = string.Join("; ", this.Where(ch => ch.IsChecked).Select(ch => ch.Name));

            if (string.IsNullOrEmpty(this._settings.Channels))
            {
                // With nothing checked the joined text is empty, and "..." is stored instead.
                this._settings.Channels = "...";
            }
        }
    }
}
