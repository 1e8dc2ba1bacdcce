/*
 * Acts as the edit plugin that builds this import's settings from the plugin data and returns the
 * editing control. It rebuilds the column mapping from the Base64 string kept in the settings. It
 * then hooks the collection and each row so that any change is written back to the settings at
 * once. The control shares the same settings and collection objects.
 */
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
        public string Id { get { return "Rennodex.Chromatogram.ImportFromExcel.Id"; } }
        private ObservableCollection<Param> _params;
        private ImportFromExcelSettings _settings;
        public object GetUserControl(PluginData data, Extras settings)
        {
            _settings = new ImportFromExcelSettings(Id, data, settings);
            var controlSettings = _settings;
            var paramList = LoadFromString(_settings.Params);
            // Captures local copies so each control's handlers keep writing to its own settings
            // even if the fields are replaced by a later call.
            System.ComponentModel.PropertyChangedEventHandler itemChanged = (s, e) => SaveCollection(controlSettings, paramList);
            // Attach before hooking items so that rows added later are hooked in the collection
            // handler; every add, remove or clear rewrites the mapping of this control's data.
            paramList.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (Param item in e.NewItems)
                    {
                        // Removing before adding keeps a row from being subscribed twice if it is
                        // added again.
                        item.PropertyChanged -= itemChanged;
                        item.PropertyChanged += itemChanged;
                    }
                }
                SaveCollection(controlSettings, paramList);
            };
            // Rows loaded from the string exist before the collection handler and are hooked here.
            foreach (var param in paramList)
            {
                param.PropertyChanged -= itemChanged;
                param.PropertyChanged += itemChanged;
            }
            _params = paramList;
            return new ImportFromExcelUC
            {
                Settings = _settings,
                Params = _params,
                Channels = data.Package.Chromatogram.Channels
            };
        }
        private static void SaveCollection(ImportFromExcelSettings settings, ObservableCollection<Param> paramList)
        {
            settings.Params = Serializer.SerializeToBase64String(paramList);
        }
        /// <summary>
        /// Returns the default when the key has no entry; a stored value of another type makes the
        /// cast throw.
        /// </summary>
        protected T GetValue<T>(Extras extras, string key, T defValue)
        {
            var setting = extras[key];
            if (setting == null)
            {
                return defValue;
            }
            return (T)setting.Value;
        }
        /// <summary>
        /// Both an empty string and a string that fails to deserialize give an empty collection, so
        /// a damaged setting never blocks the control.
        /// </summary>
        public ObservableCollection<Param> LoadFromString(string value)
        {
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
