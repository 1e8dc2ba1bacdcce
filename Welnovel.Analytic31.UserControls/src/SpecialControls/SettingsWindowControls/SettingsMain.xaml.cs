/*
 * Hosts the settings window, made of a master tree for picking a node and a search box that
 * narrows the model to matching nodes. The first search of three or more characters starts by
 * loading every node's edit control. Each control is placed in turn into cntInit and the code
 * waits for its Loaded event, so that text inside those controls can be searched; the search
 * itself runs afterwards. SearchSettings holds the search result, or null when no search is
 * active, and raises PropertyChanged each time it is set. Picking a result goes through
 * SelectedId, which forwards to the master tree.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls
{
    public partial class SettingsMain : INotifyPropertyChanged
    {
        [System.ComponentModel.Localizable(false)]
        public static readonly DependencyProperty SettingsModelViewProperty =
            DependencyProperty.Register("SettingsModelView", typeof (SettingsModelView), typeof (SettingsMain), new PropertyMetadata(null));
        
        /// <summary>
        /// Signalled when the control being loaded in cntInit raises Loaded, or when a node has no
        /// FrameworkElement to load. LoadAll waits on it for up to one second per node.
        /// </summary>
        private readonly EventWaitHandle _waitLoaded = new ManualResetEvent(false);
        
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        [System.ComponentModel.Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        
        private SettingsModelView _searchSettings;
        /// <summary>
        /// Set on the first search so that loading runs only once. A later search goes straight to
        /// Find, even while loading is still in progress.
        /// </summary>
        private bool _isLoaded;

        public SettingsMain()
        {
            InitializeComponent();
        }

        public SettingsModelView SettingsModelView
        {
            get { return (SettingsModelView) GetValue(SettingsModelViewProperty); }
            set { SetValue(SettingsModelViewProperty, value); }
        }

        public string SelectedId
        {
            get
            {
                var selectedSettings = master.SelectedSettings;
                return selectedSettings == null ? null : selectedSettings.Id;
            }

            // Selection is forwarded to master, which defers it until master has loaded.
            set { master.Select(value); }
        }



        public SettingsModelView SearchSettings
        {
            get { return _searchSettings; }
            set
            {
                _searchSettings = value;
                OnPropertyChanged("SearchSettings");
            }
        }

        private void TxtSearchKeyDown(object sender, KeyEventArgs e)
        {
            var text = ((TextBox) sender).Text;
            if (e.Key == Key.Return)
            {
                // A text shorter than three characters, such as "ab", ends the search instead of
                // running it.
                if (string.IsNullOrEmpty(text) || text.Length < 3)
                {
                    SearchSettings = null;
                }
                else
                {
                    // On the first search this returns false, and the search runs only after
                    // loading finishes.
                    if (LoadAllControls(text))
                        Find(text);
                }
            }
        }

        private void TxtSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the box ends the search at once; typed text is searched only when Enter is
            // pressed.
            if (string.IsNullOrEmpty(((TextBox)sender).Text))
                Find(null);
        }

        private void TxtSearchGotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox) sender).SelectAll();
        }

        private void Find(string text)
        {
            // A non-empty search selects the first top-level node of the result, if there is one.
            SearchSettings = string.IsNullOrEmpty(text) ? null : SettingsModelView.Find(text);
            if (SearchSettings != null)
            {
                var settingsNodeView = SearchSettings.RootNode.NextItems.FirstOrDefault();
                if (settingsNodeView != null)
                    SelectedId = settingsNodeView.Id;
            }

            // была проблема, из-за лени wpf-у приходится ждать.
            GuiUtils.BeginInvoke(() => txtSearch.Focus(), 300);
        }

        /// <summary>
        /// Загружает все настроечные вкладки, чтобы осуществлять полнотекстовый поиск
        /// </summary>
        /// <returns>true, если все окна загружены</returns>
        private bool LoadAllControls(string text)
        {
            if (_isLoaded)
                return true;
            
            // An empty model is shown as the search result while the controls load.
            _isLoaded = true;
            SearchSettings = new SettingsModelView();
            var settingsModelView = SettingsModelView;
            // LoadAll is passed as the work and Find(text) as the action to run after it.
            Utils.BeginInvoke(
                () => LoadAll(settingsModelView.RootNode),
                0,
                () => Find(text)
            );
            return false;
        }

        private void LoadAll(SettingsNodeView node)
        {
            GuiUtils.InvokeInGui(() =>
            {
                // The event is set before the check, so a node without a FrameworkElement edit
                // control does not hold up the wait below.
                _waitLoaded.Set();
                var fElement = node.EditControl as FrameworkElement;
                if (fElement == null)
                    return;

                // Putting the control into cntInit puts it into the visual tree so that it loads.
                // The event stays reset until the Loaded handler sets it again.
                cntInit.Content = fElement;
                _waitLoaded.Reset();

                fElement.Loaded += fElement_Loaded;
            });
            // Waits at most one second, so a control that never raises Loaded only delays the
            // walk. Child nodes are then loaded depth-first.
            _waitLoaded.WaitOne(1000);
            
            foreach (var settingsNodeView in node.NextItems)
                LoadAll(settingsNodeView);
        }

        /// <summary>
        /// Runs once per control: the handler detaches itself and then releases the wait in
        /// LoadAll.
        /// </summary>
        private void fElement_Loaded(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)sender).Loaded -= fElement_Loaded;
            _waitLoaded.Set();
        }
    }
}
