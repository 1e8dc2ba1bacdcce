/*
 * Builds the settings model for the 24-vial autosampler on top of the shared AS2 configuration,
 * with change-notifying properties that are serialized through data-contract attributes. Merge
 * combines the device's hardware frame with the user's saved settings. CopyProperties takes the
 * hardware limits first, then the user values are copied, and CorrectValues clamps those values to
 * the new limits, so the order of these calls matters. SetPP3 keeps the feed coefficient the same
 * in the config and in the syringe objects. DefaultSyringes produces the stock syringe list
 * adjusted for this model and wrapped as AS24Syringe.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Welnovel.Periphery.AS2M;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M24
{
    [DataContract]
    public class AS24Config : AS2Config
    {
        /// <summary>
        /// Default solvent vial depth. The backing field starts at this value, the setter falls
        /// back to it for null, and the constructor also uses it as MinSolventVialDepth.
        /// </summary>
        private const double _solventVialDepthStandard = 21;

        private double? _solventVialDepth = _solventVialDepthStandard;

        /// <summary>
        /// Runs after the base constructor and overwrites its values with this model's defaults.
        /// Merge keeps these values for anything neither source supplies; for example,
        /// MaxSlivVialDepth stays 15 because CopyProperties does not touch it.
        /// </summary>
        public AS24Config(Syringes syringes)
            : base(syringes)
        {
            ASType = ASType.AS2M24;
            PP3 = AS24_PP3;
            PP4 = AS24_PP4;
            MaxVialNumber = 24;
            CountSlivVials = 2;
            PrepareAnalysis = false;
            PrepareAnalysisTimeMin = 5;
            DefPistonSpeed = 224;
            MinPistonSpeed = 128;
            SlivVialDepth = 10;
            MaxSlivVialDepth = 15;
            MinSolventVialDepth = _solventVialDepthStandard;
        }

        /// <summary>
        /// Never yields null. The field starts at 21 and the setter turns null into 21, so a caller
        /// that assigns null gets 21 back.
        /// </summary>
        public override double? SolventVialDepth
        {
            get => _solventVialDepth;
            set => SetProperty(ref _solventVialDepth, value ?? _solventVialDepthStandard,
                nameof(SolventVialDepth));
        }

        #region Count Sliv Vials

        public const string CountSlivVialsStr = "CountSlivVials";

        private int _countSlivVials;

        /// <summary>
        ///     Количество промывочных склянок
        /// </summary>
        [DataMember]
        public int CountSlivVials
        {
            get => _countSlivVials;
            set => SetProperty(ref _countSlivVials, value, CountSlivVialsStr);
        }

        #endregion

        #region Prepare Analysis

        public const string PrepareAnalysisStr = "PrepareAnalysis";

        private bool _prepareAnalysis;

        /// <summary>
        ///     Включена форсирование подготовки анализа
        /// </summary>
        [DataMember]
        public bool PrepareAnalysis
        {
            get => _prepareAnalysis;
            set => SetProperty(ref _prepareAnalysis, value, PrepareAnalysisStr);
        }

        private double _prepareAnalysisTimeMin;

        /// <summary>
        ///     Время в минутах подготовки анализатора за которое будет разогрет испаритель
        /// </summary>
        [DataMember]
        public double PrepareAnalysisTimeMin
        {
            get => _prepareAnalysisTimeMin;
            set => SetProperty(ref _prepareAnalysisTimeMin, value, nameof(PrepareAnalysisTimeMin));
        }

        #endregion

        #region Hardware Start

        private bool _hardwareStart = true;

        /// <summary>
        ///     Аппаратный старт в давичке
        /// </summary>
        [DataMember]
        public bool HardwareStart
        {
            get => _hardwareStart;
            set => SetProperty(ref _hardwareStart, value, nameof(HardwareStart));
        }

        #endregion

        #region VialLoader

        private bool _vialLoader;

        /// <summary>
        ///     Если true, значит автоподатчик у нас есть, false - нету
        /// </summary>
        [DataMember]
        public bool VialLoader
        {
            get => _vialLoader;
            set => SetProperty(ref _vialLoader, value, nameof(VialLoader));
        }

        /// <summary>
        /// Fills an empty list with every position from VialLoadingPositionMin to MaxVialNumber,
        /// for example 1 through 24 for the default count. A non-empty list is kept. A null list
        /// makes the ?. expression null, which is not equal to 0, so nothing changes.
        /// </summary>
        public void CorrectVialLoadingPositions()
        {
            if (VialLoadingPositions?.Length == 0)
            {
                VialLoadingPositions =
                    Enumerable.Range(VialLoadingPositionMin, MaxVialNumber).ToArray();
            }
        }


        #endregion

        #region VialLoadingPositions

        [DataMember]
        public const int VialLoadingPositionMin = 1;

        /// <summary>
        /// Starts empty, which CorrectVialLoadingPositions replaces with the full position range.
        /// </summary>
        private int[] _vialLoadingPositions = new int[0];

        /// <summary>
        ///     Список работающих позиций от 1 до MaxVialNumber
        /// </summary>
        [DataMember]
        public int[] VialLoadingPositions
        {
            get => _vialLoadingPositions;
            set
            {
                // Drops entries outside 1..MaxVialNumber using the MaxVialNumber current at
                // assignment time. For example, {0, 3, 25} with 24 vials becomes {3}. Duplicates
                // and order are kept, so MaxVialNumber has to be final before this list is
                // assigned.
                int[] array = value.Where(val => val >= VialLoadingPositionMin && val <= MaxVialNumber).ToArray();
                SetProperty(ref _vialLoadingPositions, array, nameof(VialLoadingPositions));
            }
        }

        #endregion

        #region LoadingSamplerNumber

        private byte _loadingSamplerNumber = 1;

        /// <summary>
        ///     Позиция, в которую загружать пробу
        /// </summary>
        [DataMember]
        public byte LoadingSamplerNumber
        {
            get => _loadingSamplerNumber;
            set => SetProperty(ref _loadingSamplerNumber, value, nameof(LoadingSamplerNumber));
        }

        #endregion

        #region LoadingVialPositionCount

        public const string LoadingVialPositionCountStr = "LoadingVialPositionCount";

        private int _loadingVialPositionCount;

        /// <summary>
        ///     Количество рабочих виал-позиций.
        /// </summary>
        [DataMember]
        public int LoadingVialPositionCount
        {
            get => _loadingVialPositionCount;
            set => SetProperty(ref _loadingVialPositionCount, value, LoadingVialPositionCountStr);
        }

        #endregion

        #region ThermoLotok

        public const string ThermoLotokStr = "ThermoLotok";

        private bool _thermoLotok;

        /// <summary>
        ///     Если false, значит термолоток, истина - коврик
        /// </summary>
        [DataMember]
        public bool ThermoTray
        {
            get => _thermoLotok;
            set => SetProperty(ref _thermoLotok, value, ThermoLotokStr);
        }

        #endregion

        #region TrayRowCount

        public const string TrayRowCountStr = "TrayRowCount";

        private int _trayRowCount = 15;

        [DataMember]
        public int TrayRowCount
        {
            get => _trayRowCount;
            set => SetProperty(ref _trayRowCount, value, TrayRowCountStr);
        }

        #endregion

        #region TrayColumnCount

        public const string TrayColumnCountStr = "TrayColumnCount";

        private int _trayColumnCount;

        [DataMember]
        public int TrayColumnCount
        {
            get => _trayColumnCount;
            set => SetProperty(ref _trayColumnCount, value, TrayColumnCountStr);
        }

        #endregion

        public const double AS24_PP3 = 0.135; // Коэффициент подачи иглы
        public const double AS24_PP4 = 0.3; // Коэффициент подачи иглы АВС.

        /// <summary>
        /// Produces a new config and leaves both inputs untouched. Vial count, depth maxima and
        /// PP3/PP4 come from the hardware frame. The other listed settings are carried over from
        /// the user config.
        /// </summary>
        public static AS24Config Merge(AS24Config config, AS24ConfigCadr hardConfig)
        {
            // Starts from an empty syringe list and constructor defaults. When the hardware frame
            // is null, the result keeps only these defaults, is marked invalid, and takes nothing
            // from config.
            var result = new AS24Config(Syringes.CreateEmpty());
            if (hardConfig != null)
            {
                result.IsInvalid = false;
                // Hardware limits are copied first so that the VialLoadingPositions filter and
                // CorrectValues below work against the device's vial count and depth maxima rather
                // than the defaults.
                CopyProperties(hardConfig, result);
                // A hardware syringe type of 0 makes CreateFromConfig return null, and the user's
                // previous syringe is kept. A syringe built from the frame carries the frame's PP3
                // through its constructor.
                result.Syringe = CreateFromConfig(hardConfig) ?? config.Syringe;
                result.PrepareAnalysis = config.PrepareAnalysis;
                result.HardwareStart = config.HardwareStart;
                result.PrepareAnalysisTimeMin = config.PrepareAnalysisTimeMin;
                result.SlivVialDepth = config.SlivVialDepth;
                result.SolventVialDepth = config.SolventVialDepth;
                result.VialLoader = config.VialLoader;
                result.LoadingSamplerNumber = config.LoadingSamplerNumber;
                result.LoadingVialPositionCount = config.LoadingVialPositionCount;
                result.ThermoTray = config.ThermoTray;
                result.VialLoadingPositions = config.VialLoadingPositions;
            }
            else
            {
                result.IsInvalid = true;
            }
            // Runs in both branches and pulls user depths down to the maxima now in place.
            result.CorrectValues();

            return result;
        }

        /// <summary>
        /// PP3 goes through SetPP3 rather than a plain assignment so that the syringe objects get
        /// the same coefficient. The sample vial count is cast to int.
        /// </summary>
        public static void CopyProperties(AS24ConfigCadr source, AS24Config dest)
        {
            dest.MaxVialNumber = (int)source.CountSampleVials;
            dest.CountSlivVials = source.CountWashVials;
            dest.MaxVialDepth = source.MaxSampleVialDepth;
            dest.MaxEvaporatorDepth = source.MaxEvaporatorDepth;
            dest.MaxSolventVialDepth = source.MaxSolventVialDepth;
            dest.PP4 = source.PP4;
            dest.SetPP3(source.PP3);
        }

        public void CorrectValues()
        {
            // SolventVialDepth is nullable, so this is a lifted comparison that is false whenever
            // an operand is null. For example, a depth of 30 against a maximum of 25 becomes 25.
            if (SolventVialDepth > MaxSolventVialDepth)
            {
                SolventVialDepth = MaxSolventVialDepth;
            }
            if (SlivVialDepth > MaxSlivVialDepth)
            {
                SlivVialDepth = MaxSlivVialDepth;
            }
        }

        /// <summary>
        /// AS24Syringe computes speeds and step counts from its own pp3 copy, so every list item
        /// gets the new value. The selected Syringe is set separately because it can be an object
        /// outside the list, such as the one Merge builds from the hardware frame.
        /// </summary>
        public void SetPP3(double pp3)
        {
            PP3 = pp3;
            foreach (ISyringe syringe in Syringes)
            {
                ((AS24Syringe)syringe).PP3 = pp3;
            }
            if (Syringe is AS24Syringe s)
            {
                s.PP3 = pp3;
            }
        }

        /// <summary>
        /// Returns null for hardware syringe type 0, which callers use as a sign to keep an
        /// existing syringe.
        /// </summary>
        public static ISyringe CreateFromConfig(AS24ConfigCadr hardConfig)
        {
            if (hardConfig.SyringeType == 0)
            {
                return null;
            }

            return new AS24Syringe(hardConfig);
        }

        /// <summary>
        /// Takes the stock syringe list and adjusts it for this model. A 51 mm needle becomes 50 mm
        /// with evaporator and solvent depth limits of 38 and 41. A 43 mm needle keeps its length
        /// and gets limits of 32 and 36. The needle lengths are compared with exact equality.
        /// </summary>
        public static Syringes DefaultSyringes()
        {
            Syringes syringes = Syringes.Create();
            foreach (var item in syringes)
            {
                if (item.NeedleLength == 51.0)
                {
                    ((Syringe)item).NeedleLength = 50.0;
                    ((Syringe)item).MaxEvaporatorDepth = 38;
                    ((Syringe)item).MaxSolventVialDepth = 41;
                }
                if (item.NeedleLength == 43.0)
                {
                    ((Syringe)item).MaxEvaporatorDepth = 32;
                    ((Syringe)item).MaxSolventVialDepth = 36;
                }
            }

            // Called after the needle edits, so anything RebuildNames derives sees the adjusted
            // values.
            syringes.RebuildNames();
            Syringes as24Syringes = Syringes.CreateEmpty();
            // The wrapper copies names, Guid, geometry and limits but not Type, and leaves each
            // syringe at the default AS24_PP3 until SetPP3 runs.
            foreach (Syringe syringe in syringes)
            {
                as24Syringes.Add(new AS24Syringe(syringe));
            }
            return as24Syringes;
        }
    }
}
