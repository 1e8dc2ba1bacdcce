/*
 * Keeps a persisted list of past chromatogram selections and shows them in a grid filtered by age
 * and by the current project. Picking a row writes its chromatogram ids into the attached
 * selector. Save adds the current settings to the model and asks UniversalStorage to store the
 * model as a Base64 string. The storage key is registered when a BaseSettings becomes the
 * DataContext. Model, selector or filter changes call Refresh, which recomputes the age cutoff and
 * refreshes the grid's default view. SelectionHistoryModel deduplicates entries by chromatogram
 * set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml.Serialization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionControls
{
    /// <summary>
    /// Логика взаимодействия для HistorySelection.xaml
    /// </summary>
    public partial class HistorySelection : INotifyPropertyChanged
    {
        /// <summary>
        /// Combined with the calculation id to form the storage key; Save refreshes every stored
        /// entry whose key starts with this prefix.
        /// </summary>
        private const string Prefix = "ExtensionHistorySelection";
        private SelectionHistoryModel _model;
        private ISelectorChromatogram _selectorChromatogram;
        /// <summary>
        /// Set while the grid selection is changed from code, so SelectionChanged does not push
        /// that item back into the selector.
        /// </summary>
        private bool _blockSelect;
        private string _project;
        /// <summary>
        /// Maximum entry age in days for the current Model.Type, set by Refresh.
        /// </summary>
        private double _dayFilter;
        /// <summary>
        /// Reference time taken once per Refresh, so every item in one filter pass is measured
        /// against the same moment.
        /// </summary>
        private DateTime _curDateTime;

        public HistorySelection()
        {
            InitializeComponent();
            Model = new SelectionHistoryModel();
            DataContextChanged += HistorySelectionDataContextChanged;
        }

        void HistorySelectionDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var settings = DataContext as BaseSettings;
            if (settings != null)
            {
                // Registers save and load callbacks under a per-calculation key, so each
                // calculation restores its own history.
                Storage.UniversalStorage.Register(Prefix + settings.IdCalculation, SaveToString, 
                    args => LoadFromString(args as string), null);
                _blockSelect = true;
                // Highlights and scrolls to the history entry whose chromatogram set matches the
                // new settings, if one exists.
                var historyItem = Model.Find(settings);
                dataGrid.SelectedItem = historyItem;
                if (historyItem != null)
                    dataGrid.ScrollIntoView(historyItem);
                _blockSelect = false;
            }
        }

        public void Save(BaseSettings baseSettings)
        {
            if (baseSettings == null) return;
            Model.AddSettings(baseSettings);
            Storage.UniversalStorage.UpdateStoreStartWith(Prefix);
        }

        private string SaveToString()
        {
            return Serializer.SerializeToBase64String(Model);
        }

        private void LoadFromString(string value)
        {
            try
            {
                // Any failure to deserialize, such as a malformed string, falls back to an empty
                // history instead of propagating.
                Model = Serializer.DeserializeFromBase64String<SelectionHistoryModel>(value);
            }
            catch (Exception)
            {
                Model = new SelectionHistoryModel();
            }
        }

        public SelectionHistoryModel Model
        {
            get { return _model; }
            private set
            {
                _model = value;
                // Changes to Type or Items on the model re-run the filter.
                value.PropertyChanged += (sender, args) => Refresh();
                OnPropertyChanged("Model");
            }
        }

        public ISelectorChromatogram SelectorChromatogram
        {
            get { return _selectorChromatogram; }
            set
            {
                // Detaches from the old selector before attaching to the new one, so only the
                // current selector drives _project.
                Subscribe(_selectorChromatogram, false);
                _selectorChromatogram = value;
                Subscribe(_selectorChromatogram, true);
            }
        }

        private void Subscribe(ISelectorChromatogram selector, bool flg)
        {
            if (selector == null) return;
            // Removing before adding keeps the handler from being attached twice when the same
            // selector is assigned again.
            selector.Changed -= SelectorChanged;
            if (flg)
            {
                // Reads the project of the new selector at once, so filtering is correct before
                // its first Changed event.
                SelectorChanged(selector);
                selector.Changed += SelectorChanged;
            }
        }

        private void SelectorChanged(ISelectorChromatogram selector)
        {
            _project = selector.ProjectId;
            Refresh();
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Both selection changes and mouse clicks apply the row, so clicking an already selected
        /// row re-applies its chromatograms.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectChromatograms();
        }

        private void dataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SelectChromatograms();
        }

        private void SelectChromatograms()
        {
            if (_blockSelect) return;
            var sl = SelectorChromatogram;
            var item = dataGrid.SelectedItem as HistoryItem;
            // No change is made without a selector or when the selected item is not a HistoryItem.
            if (sl == null || item == null) return;
            sl.SelectedChromatogramsId = item.Chromatograms;
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var historyItem = e.Item as HistoryItem;
            e.Accepted = true;
            if (historyItem == null) return;
            // An item saved 40 days before the last Refresh has a diff of 40. Under Month (30) it
            // is hidden; under Month3 (92) it is shown if its project matches.
            var diff = (_curDateTime - historyItem.DateTime).TotalDays;
            e.Accepted = diff < _dayFilter && historyItem.ProjectId == _project;
        }

        private void Refresh()
        {
            // Month, Month3 and Year map to 30, 92 and 365 days. Any other type uses infinity, so
            // only the project check limits the list.
            switch (Model.Type)
            {
                case HistoryType.Month:
                    _dayFilter = 30;
                    break;
                case HistoryType.Month3:
                    _dayFilter = 92;
                    break;
                case HistoryType.Year:
                    _dayFilter = 365;
                    break;
                default:
                    _dayFilter = Double.PositiveInfinity;
                    break;
            }
            _curDateTime = DateTime.Now;
            var view = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            // The view is null when the grid has no ItemsSource yet, so there is nothing to
            // filter.
            if (view == null) return;
            view.Refresh();
        }
    }

    [Serializable]
    public class SelectionHistoryModel : BasePropertyChanged
    {
        /// <summary>
        /// Starting with an empty array lets AddSettings and Contains iterate and resize without
        /// null checks.
        /// </summary>
        private HistoryItem[] _items = new HistoryItem[0];
        private HistoryType _type;

        [XmlIgnore]
        private double _dayFilter;
        
        [XmlIgnore]
        private DateTime _curDateTime;

        public HistoryItem[] Items
        {
            get { return _items; }
            set
            {
                // Items assigned through this setter, including deserialized ones, are stored
                // newest first; a null array is kept as null.
                _items = Order(value);
                OnPropertyChanged("Items");
            }
        }

        private HistoryItem[] Order(HistoryItem[] values)
        {
            if (values == null) return values;
            return values.OrderByDescending(a => a.DateTime).ToArray();
        }

        public HistoryType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        public void AddSettings(BaseSettings settings)
        {
            var newItem = CreateNewHistoryItem(settings);
            // Settings without chromatograms in their first group produce no entry.
            if (newItem.Chromatograms == null || newItem.Chromatograms.Length == 0) return;
            var contain = Contains(newItem);
            // A matching chromatogram set refreshes the existing entry's time and name instead of
            // adding a duplicate, and raises no Items notification.
            if (contain != null)
            {
                contain.DateTime = newItem.DateTime;
                contain.Name = newItem.Name;
                return;
            }
            // New entries are appended at the end of the array; they are not re-sorted here.
            var count = _items.Length;
            Array.Resize(ref _items, count + 1);
            _items[count] = newItem;
            OnPropertyChanged("Items");
        }

        internal HistoryItem CreateNewHistoryItem(BaseSettings settings)
        {
            if (settings == null) return null;
            var res = new HistoryItem
            {
                DateTime = DateTime.Now,
                Name = GetName(settings)
            };
            // Only the first group contributes the project and chromatograms; any further groups
            // are ignored.
            var group = settings.GroupsInfo.FirstOrDefault();
            if (group != null)
            {
                res.ProjectId = group.Project;
                res.Chromatograms = group.Chromatograms.ToArray();
            }
            return res;
        }

        /// <summary>
        /// Names the entry after the sample of the first chromatogram in the first group, or
        /// returns an empty string when there is no group or id or the chromatogram does not load.
        /// </summary>
        private string GetName(BaseSettings settings)
        {
            var res = string.Empty;
            var group = settings.GroupsInfo.FirstOrDefault();
            if (group == null) return res;
            var id = group.Chromatograms.FirstOrDefault();
            if (string.IsNullOrEmpty(id)) return res;
            var chr = Utils.LoadChromatogram(id);
            if (chr == null) return res;
            return chr.Chromatogram.Sample.Name;
        }

        /// <summary>
        /// Finds an entry with the same number of chromatograms where each id of the item matches
        /// some id of the entry via Utils.IsSame, so order does not matter. For example, [a, b]
        /// matches [b, a], and [a, a] also matches [a, b].
        /// </summary>
        private HistoryItem Contains(HistoryItem item)
        {
            if (item == null || item.Chromatograms == null) return null;
            var count = item.Chromatograms.Length;
            foreach (var fHistoryItem in _items)
            {
                var isSame = false;
                if (count == fHistoryItem.Chromatograms.Length)
                {
                    isSame = true;
                    for (int i = 0; i < count; i++)
                    {
                        if (!fHistoryItem.Chromatograms.Any(a => Utils.IsSame(item.Chromatograms[i], a)))
                        {
                            isSame = false;
                            break;
                        }
                    }
                }
                if (isSame) return fHistoryItem;
            }
            return null;
        }

        /// <summary>
        /// Builds a temporary item from the settings only to compare it; the model is not changed.
        /// </summary>
        public HistoryItem Find(BaseSettings settings)
        {
            return Contains(CreateNewHistoryItem(settings));
        }
    }

    [Serializable]
    public class HistoryItem
    {
        public string Name { get; set; }

        public DateTime DateTime { get; set; }

        public string[] Chromatograms { get; set; }

        public string ProjectId { get; set; }
    }
}
