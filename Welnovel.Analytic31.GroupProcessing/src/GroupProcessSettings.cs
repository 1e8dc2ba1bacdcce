/*
 * Holds all group-processing settings and merges their change notifications into one
 * SettingsChanged event. The nested settings objects, each group chromatogram and this object's
 * own properties all route PropertyChanged into PropChanged, which forwards it. A change from a
 * group chromatogram first rebuilds GradLevels. Calibration levels live in one dictionary keyed by
 * chromatogram name that every GradLevel reads and writes. The Stored properties convert that
 * dictionary and the report settings to and from Base64 strings through Serializer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.GroupProcessing {
    /// <summary>
    /// Настройки групповой обработки
    /// </summary>
    public class GroupProcessSettings : BaseSettings {
        private List<GradLevel> _gradLevels;
        /// <summary>
        /// Shared store behind every GradLevel. Entries outlive a rebuild of GradLevels, so a
        /// chromatogram keeps its level while its name stays in a group.
        /// </summary>
        private Dictionary<string, int> _dicGradLevels;
        private GroupProcessingType _type;

        /// <summary>
        /// Создает новые настройки групповой обработки
        /// </summary>
        public GroupProcessSettings() {
            // Created before any group handler is attached, because CreateGradLevels hands this
            // dictionary to each new GradLevel.
            _dicGradLevels = new Dictionary<string, int>();
            Init(a => a.ToString(), Enum.GetValues(typeof(GroupProcessingChromatogramType)));
            foreach (GroupChromatogramInfo groupChromatogram in GroupsInfo) {
                groupChromatogram.PropertyChanged += PropChanged;
            }

            PassportCopy = Subscribe(new GroupProcessSettingsPassportCopy());
            CreateMethod = Subscribe(new GroupProcessSettingsCreateMethod());
            Export = Subscribe(new GroupProcessSettingsExport());
            Import = Subscribe(new GroupProcessSettingsImport());
            ReportSettings = Subscribe(new GroupProcessReportSettings());

            PropertyChanged += PropChanged;
        }
        /// <summary>
        /// Removing before adding leaves exactly one PropChanged handler even if the same object is
        /// passed in twice.
        /// </summary>
        private T Subscribe<T>(T value) where T : INotifyPropertyChanged {
            value.PropertyChanged -= PropChanged;
            value.PropertyChanged += PropChanged;
            return value;
        }
        /// <summary>
        /// Создает градуировочные уровни соответсвующие настроенным группам
        /// </summary>
        private void CreateGradLevels() {
            // Detached while GradLevels is replaced, so the GradLevels notification does not reach
            // PropChanged and raise SettingsChanged a second time. The PropChanged call that
            // triggered this rebuild raises it once afterwards.
            PropertyChanged -= PropChanged;
            var newList = new List<GradLevel>();
            foreach (var groupChromatogram in GroupsInfo) {
                // Every chromatogram in a group whose Id casts to Source is marked as a sample;
                // chromatograms in other groups are not.
                bool isSample = (GroupProcessingChromatogramType)groupChromatogram.Id == GroupProcessingChromatogramType.Source;
                foreach (var chromatogram in groupChromatogram.Chromatograms) {
                    newList.Add(new GradLevel(chromatogram, _dicGradLevels, isSample));
                }
            }
            GradLevels = newList;
            PropertyChanged += PropChanged;
        }
        /// <summary>
        /// Trims dictionary keys that no level in list carries, removing at most the count
        /// difference. Example: keys A, B, C, D, E and levels for A, B, F give deleteCount 2. C and
        /// D are removed, the loop stops, and E stays. A null list, or one at least as long as the
        /// dictionary, leaves it unchanged.
        /// </summary>
        private void ClearDicGradLevels(List<GradLevel> list) {
            if (list == null) {
                return;
            }
            int deleteCount = _dicGradLevels.Count - list.Count;
            if (deleteCount > 0) {
                // Keys are collected first because removing from a Dictionary while enumerating it
                // throws.
                var removeKeys = new List<string>();
                foreach (var p in _dicGradLevels) {
                    string key = p.Key;
                    if (!list.Any(a => a.Key == key)) {
                        removeKeys.Add(key);
                        if (removeKeys.Count >= deleteCount) {
                            break;
                        }
                    }
                }
                foreach (string removeKey in removeKeys) {
                    _dicGradLevels.Remove(removeKey);
                }
            }
        }

        /// <summary>
        /// Градуировочные уровни
        /// </summary>
        [Browsable(false)]
        public List<GradLevel> GradLevels {
            get {
                return _gradLevels;
            }
            set {
                _gradLevels = value;
                OnPropertyChanged("GradLevels");
            }
        }
        /// <summary>
        /// Градуировочные уровни по ключу-имени хроматограммы
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, int> DicGradLevels {
            get {
                return _dicGradLevels;
            }
        }
        /// <summary>
        /// Хранилище градуировочных уровней
        /// </summary>
        public string StoredGradLevels {
            get {
                return GetGradLevels();
            }
            set {
                SetGradLevels(value);
            }
        }
        private string GetGradLevels() {
            // Runs before every read of StoredGradLevels, so the stored string drops levels of
            // chromatograms taken out of the groups.
            ClearDicGradLevels(GradLevels);
            return Serializer.SerializeToBase64String(_dicGradLevels.Select(a => new UniversalStorage.E(a.Key, a.Value)).ToList());
        }
        private void SetGradLevels(string value) {
            try {
                // A new dictionary replaces the old one. GradLevel objects built earlier keep the
                // previous instance until CreateGradLevels runs again.
                _dicGradLevels = new Dictionary<string, int>();
                if (string.IsNullOrEmpty(value)) {
                    return;
                }

                var e = Serializer.DeserializeFromBase64String<List<UniversalStorage.E>>(value);
                foreach (var e1 in e) {
                    // A repeated key keeps its last value.
                    _dicGradLevels[e1.K] = (int)e1.V;
                }
            } catch (Exception ex) {
                StaticLog.Log(ex, false);
                _dicGradLevels = new Dictionary<string, int>();
            }
        }

        private void PropChanged(object sender, PropertyChangedEventArgs e) {
            // Only group chromatogram changes rebuild the levels. Nested settings and this
            // object's own properties just pass through.
            if (sender is GroupChromatogramInfo) {
                CreateGradLevels();
            }

            // Copied to a local before the null check, so an unsubscribe between the check and the
            // call cannot leave it null.
            var handler = SettingsChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        public event PropertyChangedEventHandler SettingsChanged;

        /// <summary>
        /// Настройки отчёта
        /// </summary>
        [Browsable(false)]
        public GroupProcessReportSettings ReportSettings { get; private set; }
        /// <summary>
        /// Хранилище настроек отчёта
        /// </summary>
        public string StoredReportSettings {
            get {
                return GetStroredSettings();
            }
            set {
                SetStoredSettings(value);
            }
        }
        private string GetStroredSettings() {
            return Serializer.SerializeToBase64String(ReportSettings);
        }
        private void SetStoredSettings(string value) {
            try {
                // Both the loaded object and the fallback are subscribed, so later report edits
                // still raise SettingsChanged. A decode failure resets the report settings to
                // defaults without logging.
                ReportSettings = Subscribe(Serializer.DeserializeFromBase64String<GroupProcessReportSettings>(value));
            } catch (Exception) {
                ReportSettings = Subscribe(new GroupProcessReportSettings());
            }
        }
        /// <summary>
        /// Настройки копирования полей паспорта
        /// </summary>
        public GroupProcessSettingsPassportCopy PassportCopy { get; private set; }
        /// <summary>
        /// Настройки создания метода
        /// </summary>
        public GroupProcessSettingsCreateMethod CreateMethod { get; private set; }
        /// <summary>
        /// Настройки экспорта
        /// </summary>
        public GroupProcessSettingsExport Export { get; private set; }
        /// <summary>
        /// Настройки импорта
        /// </summary>
        public GroupProcessSettingsImport Import { get; private set; }
        /// <summary>
        /// Тип обработки
        /// </summary>
        public GroupProcessingType Type {
            get {
                return _type;
            }
            set {
                _type = value;
                OnPropertyChanged("Type");
            }
        }
        /// <summary>
        /// Тип настроек
        /// </summary>
        public override SettingsType SettingsType {
            get {
                return SettingsType.Base;
            }
        }
        /// <summary>
        /// Идентификатор сборки обработки
        /// </summary>
        public override string IdCalculation {
            get {
                return "Welnovel.Analytic31.Calculation.GroupProcessing";
            }
        }
    }
}
