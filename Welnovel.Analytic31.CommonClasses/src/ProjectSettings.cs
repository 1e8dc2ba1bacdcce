/*
 * Creates the project-wide settings objects and ties them to one UniversalStorage, registering
 * each under its own prefix or key so the storage can save and load it. Each passport field of the
 * StoredString type gets a ValuesCollection registered at the field's storage path, which can
 * later be looked up by key. Changes of the online peak search mode are re-announced as
 * PeakSearchUseExtendedSettings. OnlinePeakFindSettings keeps two booleans and a mode enum
 * consistent in both directions, and MSD holds the scan-caching switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.SearchResult.Settings;
using Welnovel.A4MSD.SearchResult.Utils;
using Welnovel.Analytic31.CommonClasses.CalcMiddle;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Контейнер глобальных настроек, таких как ФИО оператора и другие
    /// </summary>
    public class ProjectSettings : BasePropertyChanged, IProjectSettings
    {
        private ValuesCollection[] _collections;
        private readonly UniversalStorage _storage;

        public ProjectSettings(UniversalStorage storage)
        {
            ProcessSettings = new ProcessSettings();
            PassportFields = new PassportFields();
            InfoFields = new InfoFields {PassportFields = PassportFields};
            DataGridMSDMasterSettings = new DataGridMSDMasterSettings();
            // This registration uses the constructor argument, because _storage is only assigned
            // further down.
            DataGridMSDMasterSettings.Register(storage, Prefixs.DataGridMSDMaster);
            QualityAnalyseSettings = new QualityAnalyseSettings();
            ModBus = new ModBus();
            MSD = new MSD();
            ConnectionSettings = new ConnectionSettings();
            CalculationSettings = new CalculationSettings();
            OnlinePeakFindSettings = new OnlinePeakFindSettings();
            // Attached before the object is registered with storage, so any later mode change,
            // including one made while loading values, reaches listeners of
            // PeakSearchUseExtendedSettings.
            OnlinePeakFindSettings.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == "PeakFindType")
                    {
                        OnPropertyChanged("PeakSearchUseExtendedSettings");
                    }
                };
            CalcMiddleSettings = new CalcMiddleSettings();

            _storage = storage;
            // Must run after _storage is assigned and PassportFields is created, because it reads
            // both.
            CreateStoredValuesCollection();

            _storage.RegisterObject(OnlinePeakFindSettings, Prefixs.OnlinePeakFind);
            _storage.RegisterObject(QualityAnalyseSettings, Prefixs.QualityAnalyse);
            _storage.RegisterObject(ModBus, Prefixs.ModBus);
            _storage.RegisterObject(MSD, Prefixs.MSD);
            _storage.Register(ProcessSettings);
            _storage.Register(PassportFields);
            _storage.Register(InfoFields);
            _storage.RegisterObject(ConnectionSettings, Prefixs.Connection);
            _storage.RegisterObject(CalculationSettings, Prefixs.Calculation);

            // CalcMiddleSettings is persisted as the string from SaveToString and restored with
            // LoadFromString; a stored value that is not a string arrives as null.
            _storage.Register(Prefixs.MainPrefix + "CalcMiddleSettings", CalcMiddleSettings.SaveToString, a => CalcMiddleSettings.LoadFromString(a as string));
        }

        public CalculationSettings CalculationSettings { get; private set; }

        private void CreateStoredValuesCollection()
        {
            var list = new List<ValuesCollection>();
            foreach (var field in PassportFields.Fields.Where(a => a.ValueType == PassportValueType.StoredString))
            {
                var col = new ValuesCollection(field.StoredStringStoragePath);
                _storage.Register(col);
                list.Add(col);
            }
            _collections = list.ToArray();
        }

        public ValuesCollection GetValuesCollection(string key)
        {
            // Returns null when no stored-string field uses this key.
            return _collections.FirstOrDefault(a => a.Key == key);
        }

        /// <summary>
        /// Параметры подключения к модбасу
        /// </summary>
        public ModBus ModBus { get; private set; }

        public MSD MSD { get; private set; }

        public ConnectionSettings ConnectionSettings { get; set; }

        public UniversalStorage Storage
        {
            get { return _storage; }
        }

        public DataGridMSDMasterSettings DataGridMSDMasterSettings { get; private set; }

        public PassportFields PassportFields { get; private set; }

        public InfoFields InfoFields { get; private set; }

        public QualityAnalyseSettings QualityAnalyseSettings { get; private set; }

        public ProcessSettings ProcessSettings { get; private set; }

        public OnlinePeakFindSettings OnlinePeakFindSettings { get; private set; }

        public CalcMiddleSettings CalcMiddleSettings { get; private set; }

        /// <summary>
        /// The other project's ModBus is refreshed even when the storages differ; UseModBus and
        /// Settings are copied only when both storages share an Id.
        /// </summary>
        public void SyncModBus(ProjectSettings projectSettings)
        {
            var newMod = projectSettings.ModBus;
            newMod.RefreshSettings();
            if (_storage.Id != projectSettings._storage.Id)
            {
                return;
            }
            ModBus.UseModBus = newMod.UseModBus;
            ModBus.Settings = newMod.Settings;
        }

        /// <summary>
        /// Признак использования полного поиска с последующей интеграцией пика
        /// </summary>
        public bool PeakSearchUseExtendedSettings
        {
            get { return OnlinePeakFindSettings.PeakFindType == OnlinePeakFindType.Process; }
        }
    }

    public class OnlinePeakFindSettings : BasePropertyChanged, IRegisterable
    {
        private bool _useProcess;
        private bool _useFastMethod;

        public OnlinePeakFindSettings()
        {
            // With UseProcess false, this makes Fast the initial mode.
            UseFastMethod = true;
        }

        /// <summary>
        /// The two booleans are persisted rather than PeakFindType, and the mode is recomputed
        /// after each one loads. A stored UseProcess of true therefore yields Process, whatever
        /// UseFastMethod holds.
        /// </summary>
        public void Register(UniversalStorage storage, string id)
        {
            storage.Register(id + "UseFastMethod", () => UseFastMethod, a => UseFastMethod = (bool)a);
            storage.Register(id + "UseProcess", () => UseProcess, a => UseProcess = (bool)a);

            // Only PointCount of FindPeakParams is persisted; ClassicSettings is registered as a
            // whole object under the id followed by IntegrationSettings.
            storage.Register(id + "FindPeakParams.PointCount", () => FindPeakParams.PointCount, a => FindPeakParams.PointCount = (int)a);
            
            storage.RegisterObject(ClassicSettings, id + "IntegrationSettings");
        }



        public readonly FindPeakParams FindPeakParams = new FindPeakParams();

        public readonly IntegrationSettings ClassicSettings = new IntegrationSettings();

        public bool UseProcess
        {
            get { return _useProcess; }
            set
            {
                _useProcess = value;
                RefreshPeakFindType();
            }
        }

        public bool UseFastMethod
        {
            get { return _useFastMethod; }
            set
            {
                _useFastMethod = value;
                RefreshPeakFindType();
            }
        }

        private OnlinePeakFindType _peakFindType;

        public OnlinePeakFindType PeakFindType
        {
            get { return _peakFindType; }
            // Setting the mode rewrites the booleans directly, without their setters, so no second
            // recomputation happens.
            set
            {
                _peakFindType = value;
                RefreshBools();
                OnPropertyChanged("PeakFindType");
            }
        }

        /// <summary>
        /// UseProcess takes precedence; otherwise UseFastMethod picks Fast or Classic. Example:
        /// UseProcess false and UseFastMethod false give Classic. Only PeakFindType is announced;
        /// listeners on the booleans are not notified.
        /// </summary>
        private void RefreshPeakFindType()
        {
            if (_useProcess)
            {
                _peakFindType = OnlinePeakFindType.Process;
            }
            else
            {
                _peakFindType = _useFastMethod ? OnlinePeakFindType.Fast : OnlinePeakFindType.Classic;
            }
            OnPropertyChanged("PeakFindType");
        }

        /// <summary>
        /// Choosing Process leaves _useFastMethod as it was, so clearing UseProcess later restores
        /// the earlier Fast or Classic choice.
        /// </summary>
        private void RefreshBools()
        {
            if (_peakFindType == OnlinePeakFindType.Process)
            {
                _useProcess = true;
                
                return;
            }

            _useProcess = false;
            _useFastMethod = _peakFindType == OnlinePeakFindType.Fast;
        }
    }

    public class MSD : BasePropertyChanged
    {
        /// <summary>
        /// Признак использования кэширования хроматограмм при работе с МСД
        /// </summary>
        public bool UseCacheScans
        {
            get { return _useCacheScans; }
            set
            {
                _useCacheScans = value;
                OnPropertyChanged("UseCacheScans");
            }
        }
        /// <summary>
        /// Caching is on until changed.
        /// </summary>
        private bool _useCacheScans = true;
    }
}
