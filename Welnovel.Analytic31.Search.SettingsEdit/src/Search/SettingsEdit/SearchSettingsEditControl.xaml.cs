/*
 * A WPF control that shows search settings taken from its data context and collects search results
 * as they arrive. When DataContext changes, the handler casts it to SearchSettings (null for any
 * other type) and republishes it through Settings, which raises PropertyChanged so bindings
 * refresh. SetPartCalc feeds FoundResults: null clears it, a single result is appended, and any
 * other argument is read as a sequence of results. Double-clicking a grid row opens the selected
 * result's Id in View and then returns to the analytic view, but only once View has been assigned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.Search.SettingsEdit
{
    /// <summary>
    /// Логика взаимодействия для SearchSettingsEditControl.xaml
    /// </summary>
    public partial class SearchSettingsEditControl : INotifyPropertyChanged
    {
        private SearchSettings _settings;
        public SearchSettingsEditControl()
        {
            InitializeComponent();
            DataContextChanged += SearchSettingsEditControlDataContextChanged;
            // The collection is created only here, so bindings to FoundResults stay attached;
            // SetPartCalc only adds to it or clears it.
            FoundResults = new ObservableCollection<SearchResult>();
            // Registers the Search assembly's resource manager with Enums, not this project's
            // Properties.Resources, and does so again for each new control.
            Enums.AddResourceManager(global::Welnovel.Analytic31.Search.Properties.Resources.ResourceManager);
        }

        #region FoundResults

        /// <summary>
        /// Результат
        /// </summary>
        public ObservableCollection<SearchResult> FoundResults { get; private set; }

        #endregion // FoundResults

        private void SearchSettingsEditControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var settings = DataContext as SearchSettings;
            Settings = settings;
        }

        public SearchSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        #region View

        /// <summary>
        /// Поле для View
        /// </summary>
        private IAnalytic31View _view;

        public IAnalytic31View View
        {
            get { return _view; }
            set
            {
                _view = value;
                OnPropertyChanged("View");
            }
        }

        #endregion // View

        public void RegisterIn(UniversalStorage storage)
        {

        }

        public event Action<bool> DataValidChanged;

        public void SetResult(object result)
        {

        }

        public void SetPartCalc(object result)
        {
            if (result == null)
            {
                FoundResults.Clear();
                return;
            }

            if (result is SearchResult)
            {
                FoundResults.Add((SearchResult)result);
                return;
            }
            
            // Any other non-null argument must be an IEnumerable<SearchResult>, or the cast throws
            // InvalidCastException; its items are appended after the existing results rather than
            // replacing them.
            foreach (SearchResult p in (IEnumerable<SearchResult>)result)
            {
                FoundResults.Add(p);
            }
        }


        #region Implementation of INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means that a subscriber detaching between the null
            // check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var searchResult = ((DataGrid)sender).SelectedItem as SearchResult;
            IAnalytic31View view = View;
            // SelectedItem is null when nothing is selected or the item is not a SearchResult, and
            // View may still be unset; in either case the click is ignored.
            if(searchResult == null || view == null)
                return;

            view.Open(searchResult.Id);
            view.ReturnToAnalyticView(true);
        }
    }
}
