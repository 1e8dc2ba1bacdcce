using System;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ImportFromExcel.Process.UI
{
    /// <summary>
    /// 插件界面
    /// </summary>
    public class ImportFromExcelUI : IEditPlugin
    {
        #region Override Methods
        /// <summary>
        /// The settings are created with this Id, so changing it detaches any mapping saved under
        /// the old value.
        /// </summary>
        public string Id { get { return "Rennodex.Chromatogram.ImportFromExcel.Id"; } }
        private ObservableCollection<Param> _params;
        private ImportFromExcelSettings _settings;
        public object GetUserControl(PluginData data, Extras settings)
        {
            _settings = new ImportFromExcelSettings(Id, data, settings);
            var paramList = LoadFromString(_settings.Params);
            // Attach before hooking items so that rows added later are hooked in the collection
            // handler.
            paramList.CollectionChanged += GroupIntervalsCollectionChanged;
            foreach (var param in paramList)
            {
                // Unhook first so a param already hooked is not subscribed twice and saved twice
                // per edit.
                param.PropertyChanged -= NewItemPropertyChanged;
                param.PropertyChanged += NewItemPropertyChanged;
            }
            _params = paramList;
            return new ImportFromExcelUC
            {
                Settings = _settings,
                Params = _params,
                Channels = data.Package.Chromatogram.Channels
            };
        }
        /// <summary>
        /// New rows get a property hook, and every add, remove or clear rewrites the saved mapping.
        /// </summary>
        private void GroupIntervalsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Param item in e.NewItems)
                {
                    item.PropertyChanged -= NewItemPropertyChanged;
                    item.PropertyChanged += NewItemPropertyChanged;
                }
            }
            SaveCollection();
        }
        private void NewItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SaveCollection();
        }
        /// <summary>
        /// The whole collection is serialized on each change, so settings always hold the full
        /// current mapping.
        /// </summary>
        private void SaveCollection()
        {
            _settings.Params = Serializer.SerializeToBase64String(_params);
        }
        protected T GetValue<T>(Extras extras, string key, T defValue)
        {
            // A missing key yields the default; a present value of another type throws on the
            // cast.
            var setting = extras[key];
            if (setting == null)
            {
                return defValue;
            }
            return (T)setting.Value;
        }
        public ObservableCollection<Param> LoadFromString(string value)
        {
            // Empty input or unreadable saved data both yield an empty list instead of failing the
            // plugin load.
            try
            {
                return string.IsNullOrEmpty(value) ? new ObservableCollection<Param>() : Serializer.DeserializeFromBase64String<ObservableCollection<Param>>(value);
            }
            catch (Exception)
            {
                return new ObservableCollection<Param>();
            }
        }
        #endregion Override Methods
    }
}
