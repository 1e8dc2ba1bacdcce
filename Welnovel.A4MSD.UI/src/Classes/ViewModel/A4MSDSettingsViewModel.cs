/*
 * Exposes the MS detector settings object and the instrument config to WPF bindings. Each property
 * writes straight through to the settings and raises a change notification. CheckAll is the
 * central consistency pass: it rebuilds the analysis-length choices, drops chemical ionisation
 * when the config lacks it, validates the reagent gas and asks both mode view models to check
 * their segments. It runs on construction, after fast-scan or ionisation changes, and whenever the
 * config reports a change of DirectInputPresent or ChemicalIonisationPresent through a weak-event
 * listener. The child view models for direct input and for the classic and TSimChina modes are
 * created lazily on first access and cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;
using Welnovel.A4MSD.UI.Properties;

namespace Welnovel.A4MSD.UI.Classes.ViewModel
{
    public class A4MSDSettingsViewModel: BaseViewModel, IWeakEventListener
    {
        /// <summary>
        /// Settings object that every property reads from and writes to; it is also passed to the
        /// mode view models as their scan settings.
        /// </summary>
        private readonly A4MSDSettings _;
        private readonly MSConfig _config;
        /// <summary>
        /// Current combo-box choices for the analysis-length type, rebuilt by
        /// SetupAnalysisLengthTypeValues.
        /// </summary>
        private MSDComboBoxValue[] _analysisLengthTypeValues;
        /// <summary>
        /// AnalysisLengthStr is raised alongside the type and isoterm changes so the computed
        /// length is read again.
        /// </summary>
        public const string AnalysisLengthStr = "AnalysisLength";
        public const string IonizationTypeStr = "IonizationType";
        public const string GasReagentFlowStr = "GasReagentFlow";
        private DirectInputViewModel _directInputViewModel;
        private ClassicViewModel _classicView;
        private TSimChinaViewModel _tSimChinaMode;

        /// <summary>
        /// Both fields must be set before CheckAll, which reads them. The weak-event manager lets
        /// the config notify this object without holding a strong handler to it.
        /// </summary>
        public A4MSDSettingsViewModel(A4MSDSettings settings, MSConfig config)
        {
            _ = settings;
            _config = config;
            CheckAll();
            PropertyChangedEventManager.AddListener(config, this, "DirectInputPresent");
            PropertyChangedEventManager.AddListener(config, this, "ChemicalIonisationPresent");
        }

        public MSConfig Config
        {
            get
            {
                return _config;
            }
        }

        /// <summary>
        /// Builds (value, text) pairs for MSDComboBoxValue.Create. Choices 1 and 3 are always
        /// offered; 2 is offered only when the config has direct input and the settings' direct
        /// input exists and is in use. If 2 is unavailable but currently selected, the type falls
        /// back to 1. For example, a config without direct input and type 2 gives the choices {1,
        /// 3} with type 1.
        /// </summary>
        private void SetupAnalysisLengthTypeValues()
        {
            var items = new List<object>
                            {
                                1, Properties.Resources.AnalysisLengthType_Chrom
                            };
            if (_config.DirectInputPresent && _.DirectInput != null && _.DirectInput.IsUse)
                items.AddRange(new object[]
                                   {
                                       2, Properties.Resources.AnalysisLengthType_DirectInput
                                   });
            else if (AnalysisLengthType == 2)
                AnalysisLengthType = 1;
            items.AddRange(new object[]
                               {
                                   3, Properties.Resources.AnalysisLengthType_Custom
                               });
            AnalysisLengthTypeValues = MSDComboBoxValue.Create(items.ToArray());
        }

        public bool IsFastScan
        {
            get
            {
                return _.IsFastScan;
            }
            set
            {
                _.IsFastScan = value;
                CheckAll();
                OnPropertyChanged("IsFastScan");
            }
        }

        private void CheckPolarity(int oldIonizationType, int newIonizationType)
        {
            // Needs the old type, so it runs before the new one is stored. Switching from 2 to 1
            // resets every scan of every classic segment to polarity 1; other transitions leave
            // the scans untouched.
            if (oldIonizationType == 2 && newIonizationType == 1)
                foreach (var segment in ClassicMode.Segments)
                    foreach (var scanVm in segment.ScansView.Scans)
                        scanVm.PolarityType = 1;
        }

        private void CheckAll()
        {
            SetupAnalysisLengthTypeValues();
            // Ionisation type 2 is not kept when the config lacks chemical ionisation; it is
            // forced to 1 and announced.
            if (!_config.ChemicalIonisationPresent && _.IonizationType == 2)
            {
                _.IonizationType = 1;
                OnPropertyChanged(IonizationTypeStr);
            }
            CheckGasReagent();
            // Reading these properties creates the mode view models on first use, so the
            // constructor's CheckAll builds both.
            ClassicMode.CheckAll();
            TSimChinaMode.CheckAll();
        }

        private void CheckGasReagent()
        {
            Validation.MakeValidGasReagent(_);
        }

        public int AnalysisLengthType
        {
            get
            {
                return _.AnalysisLengthType;
            }
            set
            {
                _.AnalysisLengthType = value;
                // AnalysisLength is derived from this type, so it is notified too.
                OnPropertyChanged("AnalysisLengthType", AnalysisLengthStr);
            }
        }

        public MSDComboBoxValue[] AnalysisLengthTypeValues
        {
            get
            {
                return _analysisLengthTypeValues;
            }
            set
            {
                _analysisLengthTypeValues = value;
                OnPropertyChanged("AnalysisLengthTypeValues");
            }
        }

        public double AnalysisLength
        {
            get
            {
                // Computed on every read from the settings and the config session time rather than
                // stored here.
                return MSDSettingsHelper.GetAnalysisTime(_, _config.SessionTime);
            }
            set
            {
                // Only type 3 accepts user input, stored as its absolute value, so entering -12
                // stores 12. For other types the value is dropped, but the notification still
                // fires so the binding reads the computed length again.
                if (_.AnalysisLengthType == 3)
                    _.UserAnalysisLength = Math.Abs(value);
                OnPropertyChanged(AnalysisLengthStr);
            }
        }

        public double IonSourceTemp
        {
            get
            {
                return _.IonSourceTemp;
            }
            set
            {
                _.IonSourceTemp = value;
                OnPropertyChanged("IonSourceTemp");
            }
        }

        public double TransferLineTemp
        {
            get
            {
                return _.TransferLineTemp;
            }
            set
            {
                _.TransferLineTemp = value;
                OnPropertyChanged("TransferLineTemp");
            }
        }

        public int IonizationType
        {
            get
            {
                return _.IonizationType;
            }
            set
            {
                // Order matters: the polarity check sees the old type, then CheckAll validates the
                // new one and may still reset it to 1 when chemical ionisation is missing.
                CheckPolarity(_.IonizationType, value);
                _.IonizationType = value;
                CheckAll();
                OnPropertyChanged(IonizationTypeStr);
            }
        }

        public int GasReagentType
        {
            get
            {
                return _.GasReagentType;
            }
            set
            {
                _.GasReagentType = value;
                // Reagent validation runs after each change; the flow name is also notified so its
                // binding reads the value again after validation.
                CheckGasReagent();
                OnPropertyChanged("GasReagentType", GasReagentFlowStr);
            }
        }

        public double GasReagentFlow
        {
            get
            {
                return _.GasReagentFlow;
            }
            set
            {
                _.GasReagentFlow = value;
                CheckGasReagent();
                OnPropertyChanged(GasReagentFlowStr);
            }
        }

        public int GasReagentInlet
        {
            get
            {
                return _.GasReagentInlet;
            }
            set
            {
                _.GasReagentInlet = value;
                OnPropertyChanged("GasReagentInlet");
            }
        }

        public int CalibrationGasType
        {
            get
            {
                return _.CalibrationGasType;
            }
            set
            {
                _.CalibrationGasType = value;
                OnPropertyChanged("CalibrationGasType");
            }
        }

        public int ModeType
        {
            get
            {
                return _.ModeType;
            }
            set
            {
                _.ModeType = value;
                OnPropertyChanged("ModeType");
            }
        }

        public bool HaveDirectInput
        {
            get
            {
                return _config.DirectInputPresent;
            }
        }

        internal DirectInputViewModel DirectInputViewModel
        {
            get
            {
                // Created once and cached, even if the config later reports no direct input;
                // DirectInput hides it in that case.
                return _directInputViewModel ?? (_directInputViewModel = CreateDirectInputViewModel());
            }
        }

        /// <summary>
        /// Any property change on the child, such as IsUse, rebuilds the analysis-length choices
        /// because choice 2 depends on it. Isoterm changes re-notify AnalysisLength.
        /// </summary>
        private DirectInputViewModel CreateDirectInputViewModel()
        {
            var result = new DirectInputViewModel(_.DirectInput, _config);
            result.PropertyChanged += (s, e) => SetupAnalysisLengthTypeValues();
            result.IsotermsChanged += () => OnPropertyChanged(AnalysisLengthStr);
            return result;
        }

        public DirectInputViewModel DirectInput
        {
            get
            {
                // Returns null when the config has no direct input, even if a cached instance
                // exists.
                return !HaveDirectInput ? null : DirectInputViewModel;
            }
        }

        public ClassicViewModel ClassicMode
        {
            get
            {
                // Built lazily over the classic-mode data; the settings object is passed as the
                // scan settings the segments read the ionisation type from.
                return _classicView ?? (_classicView = new ClassicViewModel(_.ClassicMode, _config, _));
            }
        }

        public TSimChinaViewModel TSimChinaMode
        {
            get
            {
                return _tSimChinaMode ?? (_tSimChinaMode = new TSimChinaViewModel(_.TSimChinaMode, _config, _));
            }
        }

        /// <summary>
        /// Called by the weak-event manager when either watched config property changes; returning
        /// true reports the event as handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            CheckAll();
            return true;
        }

        /// <summary>
        /// Does nothing when already in mode 1. From mode 3 the TSimChina data is converted into
        /// classic segments using the session time and scan converter; any other mode switches to 1
        /// without conversion. The cached classic view is dropped so the next access rebuilds it
        /// from the new segments, and the empty name tells bindings that every property may have
        /// changed.
        /// </summary>
        public void ConvertToClassic()
        {
            if (_.ModeType != 1)
            {
                switch (_.ModeType)
                {
                    case 3:
                        _.ClassicMode.Segments = ModeConverter.GetClassicSegments(_.OldVersion, _.TSimChinaMode, _.IonizationType, _.IsFastScan, Config.SessionTime, Config.ScanConverter);
                        break;
                }
                _classicView = null;
                _.ModeType = 1;
                OnPropertyChanged("");
            }
        }
    }
}
