/*
 * Defines the filter kinds and the settings panel that the filtration plugins return. A plugin
 * sets FilterType, the optional numeric Settings adapter, the ChannelsToFilter adapter and
 * AllChannels; the first three raise PropertyChanged so bindings refresh. The button builds a
 * channel menu from the current selection, and each menu click rewrites the selection string with
 * the CommonFiltrationSettings helpers and stores it through the adapter in the plugin's settings.
 */
#region

using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Filtration.Process.UI.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

#endregion

namespace Welnovel.Chromatogram.Filtration.Process.UI
{
    public enum FilterType
    {
        Median,
        Gauss,
        SecondOrder,
        Hamming
    };

    [DesignTimeVisible(false)]
    public partial class ProcessUi : UserControl, INotifyPropertyChanged
    {
        private FilterType _filterType;
        private NumberAdapter _settings;
        private StringAdapter _channelsToFilter;

        public event PropertyChangedEventHandler PropertyChanged;

        public ProcessUi()
        {
            InitializeComponent();
        }

        public FilterType FilterType
        {
            get { return _filterType; }
            set
            {
                _filterType = value;
                PropertyChanged.Raise(this, "FilterType");
            }
        }

        public NumberAdapter Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                PropertyChanged.Raise(this, "Settings");
            }
        }

        public StringAdapter ChannelsToFilter
        {
            get { return _channelsToFilter; }
            set
            {
                _channelsToFilter = value;
                PropertyChanged.Raise(this, "ChannelsToFilter");
            }
        }

        /// <summary>
        /// Raises no change notification; Button_Click reads it at click time, and a null value
        /// gives a menu holding only the first item.
        /// </summary>
        public Channels AllChannels { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "ctx",
            Justification = "Reviewed. Suppression is OK here.")]
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A fresh menu is built on every click, so each check mark reflects the selection as
            // it is now. ChannelsToFilter must already be set, since its Value is read here.
            var ctx = new ContextMenu();
            var mItem = new MenuItem
            {
                Header = Properties.Resources.ProcessUi_Button_Click_Все,
                IsChecked = string.IsNullOrEmpty(ChannelsToFilter.Value)
            };

            mItem.Click += mItem_Click;
            ctx.Items.Add(mItem);

            Channels channels = AllChannels;
            var checkedNames = CommonFiltrationSettings.GetNames(ChannelsToFilter.Value);

            if (channels != null)
            {
                ctx.Items.Add(new Separator());
                foreach (Channel channel in channels)
                {
                    // Channel items carry their name in Tag; the first item has none, which
                    // mItem_Click uses to tell the two apart.
                    mItem = new MenuItem
                    {
                        Header = channel.Name,
                        Tag = channel.Name,
                        IsChecked = checkedNames.Contains(channel.Name)
                    };
                    mItem.Click += mItem_Click;
                    ctx.Items.Add(mItem);
                }
            }

            ((FrameworkElement) sender).ContextMenu = ctx;
            ctx.IsOpen = true;
        }

        private void mItem_Click(object sender, RoutedEventArgs e)
        {
            var s = sender as MenuItem;

            if (s != null)
            {
                var key = s.Tag as string;

                // An item without a Tag, or a channel with an empty name, clears the selection to
                // an empty string, the state in which the first item is shown checked.
                if (string.IsNullOrEmpty(key))
                {
                    ChannelsToFilter.Value = string.Empty;
                    return;
                }

                // IsCheckable is left false, so the click does not toggle IsChecked; it still
                // holds the state from menu creation, so a checked channel is removed and an
                // unchecked one appended.
                if (s.IsChecked)
                {
                    ChannelsToFilter.Value = CommonFiltrationSettings.Remove(ChannelsToFilter.Value, key);
                }
                else
                {
                    ChannelsToFilter.Value = CommonFiltrationSettings.Append(ChannelsToFilter.Value, key);
                }
            }
        }
    }
}
