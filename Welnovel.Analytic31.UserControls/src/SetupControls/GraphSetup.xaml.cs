/*
 * Reads graph options from a shared UniversalStorage when the control loads and publishes them as
 * bindable properties. The Loaded handler first looks up a menu list box under a composed key to
 * find its Range and Cursor menu items. It then fetches the margin, auto-scale and view-mode
 * storage elements by key. Every property setter raises PropertyChanged, so the XAML picks up
 * values as they arrive. GlobalStorage must be assigned before the control loads, because the
 * lookups read it directly.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Interaction logic for GraphSetup.xaml
    /// </summary>
    public partial class GraphSetup : UserControl, INotifyPropertyChanged
    {
        private IUniversalStorageElement _chinaView;
        private IUniversalStorageElement _mulderView;
        private IUniversalStorageElement _alphaChannel;

        private IUniversalStorageElement _marginX;
        private IUniversalStorageElement _marginY;
        private IUniversalStorageElement _autoScaleMode;

        /// <summary>
        /// Set only after the menu lookup finishes without an exception; it decides whether later
        /// Loaded events skip the work.
        /// </summary>
        private bool _isGraphInfoLoaded;

        private MenuItemWrapper _rangeItem;
        private MenuItemWrapper _cursorItem;

        public GraphSetup()
        {
            InitializeComponent();

            Loaded += GraphSetup_Loaded;
        }

        private void GraphSetup_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler stays subscribed until a load finds this flag set. A failed menu lookup
            // is therefore retried on the next Loaded event, and the first load after a success
            // only detaches the handler.
            if(IsGraphInfoLoaded)
            {
                Loaded -= GraphSetup_Loaded;
                return;
            }

            string grMainInfoKey = Prefixs.Menu +  Prefixs.Graph + "GraphInfo";
            // This call sits outside the try block, so a null GlobalStorage throws here and is not
            // caught.
            var lst = GlobalStorage.GetElements(a => a.Key == grMainInfoKey);

            try
            {
                // Only the first CustomListBox among the matches is used. If none exists,
                // RangeItem and CursorItem stay null, but the lookup still counts as loaded.
                var item = lst.FirstOrDefault(a => a is CustomListBox) as CustomListBox;
                if(item != null)
                {
                    RangeItem=item.MenuItemWrappers.FirstOrDefault(a => a.ElementId == "Range");
                    CursorItem = item.MenuItemWrappers.FirstOrDefault(a => a.ElementId == "Cursor");
                }

                IsGraphInfoLoaded = true;
            }
            catch(Exception)
            {
                // Leaving the flag false keeps the handler attached, so the lookup is attempted
                // again on the next load.
                IsGraphInfoLoaded = false;
            }

            // Each element is fetched only while it is still null. A value assigned earlier, or
            // found on a previous load, is kept and not queried again. A key with no match leaves
            // the property null.
            if(MarginX == null)
            {
                var key = Prefixs.Graph + "MarginX";
                MarginX = GlobalStorage.GetElements(a => a.Key == key).FirstOrDefault();
            }

            if(MarginY == null)
            {
                var key = Prefixs.Graph + "MarginY";
                MarginY = GlobalStorage.GetElements(a => a.Key == key).FirstOrDefault();
            }

            if(AutoScaleMode == null)
            {
                var key = Prefixs.Graph + "AutoScaleMode";
                AutoScaleMode = GlobalStorage.GetElements(a => a.Key == key).FirstOrDefault();
            }

            if(ChinaView == null)
            {
                var key = Prefixs.Graph + "Graph.IsChinaView";
                ChinaView = GlobalStorage.GetElements(a => a.Key == key).FirstOrDefault();
            }

            if(MulderView == null)
            {
                var key = Prefixs.Graph + "Graph.IsMulderView";
                MulderView = GlobalStorage.GetElements(a => a.Key == key).FirstOrDefault();
            }

            if(AlphaChannel == null)
            {
                var key = Prefixs.Graph + "Graph.AlphaChannel";
                AlphaChannel = GlobalStorage.GetElements(a => a.Key == key).FirstOrDefault();
            }
        }

        public IUniversalStorageElement ChinaView
        {
            get { return _chinaView; }
            private set { _chinaView = value; OnPropertyChanged("ChinaView"); }
        }

        public IUniversalStorageElement MulderView
        {
            get { return _mulderView; }
            private set { _mulderView = value; OnPropertyChanged("MulderView"); }
        }

        public IUniversalStorageElement AlphaChannel
        {
            get { return _alphaChannel; }
            private set { _alphaChannel = value; OnPropertyChanged("AlphaChannel"); }
        }

        public IUniversalStorageElement MarginX
        {
            get { return _marginX; }
            private set { _marginX = value; OnPropertyChanged("MarginX"); }
        }

        public IUniversalStorageElement MarginY
        {
            get { return _marginY; }
            set { _marginY = value; OnPropertyChanged("MarginY"); }
        }

        public IUniversalStorageElement AutoScaleMode
        {
            get { return _autoScaleMode; }
            private set { _autoScaleMode = value; OnPropertyChanged("AutoScaleMode"); }
        }

        public bool IsGraphInfoLoaded
        {
            get { return _isGraphInfoLoaded; }
            set
            {
                _isGraphInfoLoaded = value;
                OnPropertyChanged("IsGraphInfoLoaded");
            }
        }

        public MenuItemWrapper RangeItem
        {
            get { return _rangeItem; }
            private set { _rangeItem = value; OnPropertyChanged("RangeItem"); }
        }

        public MenuItemWrapper CursorItem
        {
            get { return _cursorItem; }
            private set { _cursorItem = value; OnPropertyChanged("CursorItem"); }
        }

        /// <summary>
        /// These plain auto-properties raise no PropertyChanged, so bindings see only the value
        /// present when they attach.
        /// </summary>
        public ProjectSettingsUI ProjectSettings { get; set; }
        public UniversalStorage GlobalStorage { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        private void OnPropertyChanged(string properyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if(handler != null)
            {
                handler(this, new PropertyChangedEventArgs(properyName));
            }
        }
    }
}
