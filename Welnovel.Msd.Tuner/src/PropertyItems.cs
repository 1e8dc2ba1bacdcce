/*
 * Builds the tuner's property-grid model of a mass spectrometer: each field is a row with a target
 * value that the user edits and a measured value read from the device, and the rows are gathered
 * into groups in a fixed order. Assigning Msd hooks the device's status, pump and own change
 * events, clears old readings and fills the rows from a first snapshot; later diagnostic events
 * keep the measured values current. Target edits pass through one handler that turns them into DAC
 * writes, configuration blocks, digital outputs, valve moves or flash updates. Queue progress
 * messages copy values to and from the current Tune, and feature messages refresh row visibility.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using Welnovel.Msd.Tuner.PropertyGrid;
using Welnovel.Msd.Tuner.Properties;

namespace Welnovel.Msd.Tuner
{
    internal partial class PropertyItems : ISubscriber<QueueProgress>, ISubscriber<Features>
    {
        /// <summary>
        /// Each access creates a new tag, so no two items share one tag instance.
        /// </summary>
        private static PropertyItemTag ExpertTag
        {
            // The tag pairs Features.Expert with a null second argument. UpdateVisibility later
            // tests each item's Features() against Globals.Features with HasFlag.
            get { return new PropertyItemTag(Features.Expert, null); }
        }

        /// <summary>
        /// Used by the fore-vacuum, deep-vacuum, temperature, ionization, calibration-gas, network
        /// and version rows, which are the rows not tagged with Expert or Config.
        /// </summary>
        private static PropertyItemTag FoundationTag
        {
            // A null predicate is passed, so this tag adds no visibility condition of its own.
            get { return new PropertyItemTag((Func<bool>)null); }
        }

        /// <summary>
        /// In this class it is used only by the six Configuration rows, from ion source type
        /// through dynode control.
        /// </summary>
        private static PropertyItemTag ConfigTag
        {
            get { return new PropertyItemTag(Features.Config, null); }
        }

        #region Groups
        
        #region Ion Source
        
        /// <summary>
        /// A row declared here appears in its group only after the constructor calls
        /// AddPropertyItem for it, and the order of those calls sets the row order inside the
        /// group.
        /// </summary>
        public readonly PropertyGroup IonSourceGroup = new PropertyGroup(Resources.Group_IonSource);
        /// <summary>
        /// The last argument is a converter that maps an entered target to the stored one. Here 300
        /// is stored as 250 and -5 as 0 after clamping to 0..250.
        /// </summary>
        public readonly PropertyItem<double> ElectronsEnergy = new PropertyItem<double>(100, Resources.Item_ElectronsEnergy, ExpertTag, _ => ((double) _).ToRange(0, 250));
        /// <summary>
        /// Assigned in the constructor because its converter reads the instance property
        /// HardVersion, and C# field initializers cannot refer to instance members.
        /// </summary>
        public readonly PropertyItem<double> ElectronLensVoltage;
        public readonly PropertyItem<double> EmissionCurrent = new PropertyItem<double>(102, Resources.Item_EmissionCurrent, ExpertTag, _ => ((double) _).ToRange(0, 500));
        public readonly PropertyItem<double> Lens1Voltage = new PropertyItem<double>(103, Resources.Item_Lens1Voltage, ExpertTag, _ => ((double) _).ToRange(-130, 130));
        public readonly PropertyItem<double> Lens2Voltage = new PropertyItem<double>(104, Resources.Item_Lens2Voltage, ExpertTag, _ => ((double) _).ToRange(-130, 130));
        public readonly PropertyItem<double> Lens3Voltage = new PropertyItem<double>(105, Resources.Item_Lens3Voltage, ExpertTag, _ => ((double) _).ToRange(-130, 130));
        public readonly PropertyItem<double> PrefilterOffset = new PropertyItem<double>(106, Resources.Item_PrefilterOffset, ExpertTag, _ => ((double) _).ToRange(-80, 80));
        public readonly PropertyItem<double> IonOffsetMin = new PropertyItem<double>(107, Resources.Item_IonOffsetMin, ExpertTag, _ => ((double) _).ToRange(-95, 95));
        public readonly PropertyItem<double> IonOffsetMax = new PropertyItem<double>(108, Resources.Item_IonOffsetMax, ExpertTag, _ => ((double) _).ToRange(-95, 95));
        /// <summary>
        /// Rows built as a plain PropertyItem have no converter and no branch in the target-change
        /// handler. This class writes only their MeasuredValue; for this row it is the average of
        /// the two rod readbacks in OnMsdDiagnostic.
        /// </summary>
        public readonly PropertyItem MassFilterVoltage = new PropertyItem(109, Resources.Item_MassFilterVoltage, ExpertTag);
        public readonly PropertyItem PrefilterVoltage = new PropertyItem(110, Resources.Item_PrefilterVoltage, ExpertTag);
        /// <summary>
        /// No measured value is written to this row here. Changing its target negates the electron
        /// lens, lens, prefilter offset and ion offset targets in OnPropertyItemTargetValueChanged.
        /// </summary>
        public readonly PropertyItem<Polarity> IonizationPolarity = new PropertyItem<Polarity>(111, Resources.Item_IonizationPolarity, ExpertTag);
        /// <summary>
        /// The diagnostic handler fills this from the FilSel flag as a measured-style target, so
        /// the reading is not sent back. A user edit rewrites the Fil2 configuration bit, but not
        /// while the queue executor is scanning.
        /// </summary>
        public readonly PropertyItem<Number12> CathodeNumber = new PropertyItem<Number12>(112, Resources.Item_CathodeNumber, ExpertTag);
        public readonly PropertyItem IsCathodeOk = new PropertyItem(113, Resources.Item_IsCathodeOk, ExpertTag);
        public readonly PropertyItem IsCathodeRegulation = new PropertyItem(114, Resources.Item_IsCathodeRegulation, ExpertTag);
        
        #endregion

        #region Detector

        public readonly PropertyGroup DetectorGroup = new PropertyGroup(Resources.Group_Detector);
        /// <summary>
        /// Assigned in the constructor because its converter calls MultiplierVoltage and Tune, both
        /// instance members that a field initializer cannot reach.
        /// </summary>
        public readonly PropertyItem<double> DetectorGain;
        /// <summary>
        /// Editing this recomputes DetectorGain from the tune's detector coefficients. The gain's
        /// converter then writes back a rounded voltage computed from the rounded gain, as a
        /// measured-style target. The handler ignores that write, so the exchange stops after one
        /// round, but the voltage shown may differ slightly from what was typed.
        /// </summary>
        public readonly PropertyItem<double> MultiplierVoltage = new PropertyItem<double>(151, Resources.Item_MultiplierVoltage, ExpertTag, _ => ((double)_).ToRange(500, 3000));
        public readonly PropertyItem MultiplierCurrent = new PropertyItem(152, Resources.Item_MultiplierCurrent, ExpertTag);
        public readonly PropertyItem DynodeVoltage = new PropertyItem(153, Resources.Item_DynodeVoltage, ExpertTag);
        public readonly PropertyItem DynodeCurrent = new PropertyItem(154, Resources.Item_DynodeCurrent, ExpertTag);
        /// <summary>
        /// An edit writes the Bender DAC channel at once and also stores the value in the device
        /// configuration block. The diagnostic handler shows the Bender readback.
        /// </summary>
        public readonly PropertyItem<double> BenderVoltage = new PropertyItem<double>(155, Resources.Item_BenderVoltage, ExpertTag, _ => ((double)_).ToRange(-490, 490));

        #endregion

        #region Common

        public readonly PropertyGroup CommonGroup = new PropertyGroup(Resources.Group_Common);
        /// <summary>
        /// Clamped to 300..1200, so 150 is stored as 300. No branch of the change handler writes it
        /// to the device; an edit is published through MessageAggregator and nothing more is done
        /// with it here.
        /// </summary>
        public readonly PropertyItem<double> MaxMass = new PropertyItem<double>(200, Resources.Item_MaxMass, ExpertTag, _ => ((double)_).ToRange(300, 1200));
        /// <summary>
        /// The range check applies only to old electronics; on other hardware the value passes
        /// through unchanged.
        /// </summary>
        public readonly PropertyItem<double> DcRfGain = new PropertyItem<double>(201, Resources.Item_DcRfGain, ExpertTag, _ => IsElectronicsOld ? ((double)_).ToRange(0.75, 1.25) : _);
        public readonly PropertyItem<double> SlowScanRate = new PropertyItem<double>(202, Resources.Item_SlowScanRate, ExpertTag, _ => ((double)_).ToRange(1, 20000));
        public readonly PropertyItem<double> FastScanRate = new PropertyItem<double>(203, Resources.Item_FastScanRate, ExpertTag, _ => ((double)_).ToRange(1, 20000));

        #endregion

        #region Resolution
        
        public readonly PropertyGroup ResolutionGroup = new PropertyGroup(Resources.Group_Resolution);
        /// <summary>
        /// The range allows negative slopes: -7 is stored as -5, and 2 is stored as 1.
        /// </summary>
        public readonly PropertyItem<double> ResolutionSlope = new PropertyItem<double>(250, Resources.Item_ResolutionSlope, ExpertTag, _ => ((double)_).ToRange(-5, 1));
        /// <summary>
        /// Like DcRfGain, the intercept is clamped only on old electronics.
        /// </summary>
        public readonly PropertyItem<double> SlowResolutionIntercept = new PropertyItem<double>(251, Resources.Item_SlowResolutionIntercept, ExpertTag, _ => IsElectronicsOld ? ((double)_).ToRange(-12000.0, 6000.0) : _);
        public readonly PropertyItem<double> FastResolutionIntercept = new PropertyItem<double>(252, Resources.Item_FastResolutionIntercept, ExpertTag, _ => IsElectronicsOld ? ((double)_).ToRange(-12000.0, 6000.0) : _);

        #endregion

        #region Masses

        public readonly PropertyGroup MassesGroup = new PropertyGroup(Resources.Group_Masses);
        /// <summary>
        /// Clamped to 0..1, so 1.3 is stored as 1. The slow and fast intercepts below share the
        /// -12000..6000 range; unlike the resolution intercepts, they are clamped on every
        /// electronics version.
        /// </summary>
        public readonly PropertyItem<double> MassSlope = new PropertyItem<double>(300, Resources.Item_MassSlope, ExpertTag, _ => ((double)_).ToRange(0, 1));
        public readonly PropertyItem<double> SlowMassIntercept = new PropertyItem<double>(301, Resources.Item_SlowMassIntercept, ExpertTag, _ => ((double)_).ToRange(-12000.0, 6000.0));
        public readonly PropertyItem<double> FastMassIntercept = new PropertyItem<double>(302, Resources.Item_FastMassIntercept, ExpertTag, _ => ((double)_).ToRange(-12000.0, 6000.0));

        #endregion

        #region Vacuum Board

        /// <summary>
        /// The constructor also adds a vacuum interlock command to this group. That command calls
        /// Msd.VacuumInterlock and is enabled only while IsMsdIdle holds.
        /// </summary>
        public readonly PropertyGroup VacuumBoardGroup = new PropertyGroup(Resources.Group_VacuumBoard);        
        public readonly PropertyItem FanSpeed = new PropertyItem(350, Resources.Item_FanSpeed, ExpertTag);
        public readonly PropertyItem Vacuum = new PropertyItem(351, Resources.Item_Vacuum, ExpertTag);
        public readonly PropertyItem ForeVacuum = new PropertyItem(352, Resources.Item_ForeVacuum, FoundationTag);
        /// <summary>
        /// Toggling this sets or clears the IonGauge bit in the device configuration. The
        /// DeepVacuum row below shows a number only while the IgOn state flag is reported.
        /// </summary>
        public readonly PropertyItem<bool> IsDeepVacuumGaugeOn = new PropertyItem<bool>(353, Resources.Item_IsDeepVacuumGaugeOn, FoundationTag);
        public readonly PropertyItem DeepVacuum = new PropertyItem(354, Resources.Item_DeepVacuum, FoundationTag);
        public readonly PropertyItem PumpType = new PropertyItem(355, Resources.Item_PumpType, ExpertTag);
        public readonly PropertyItem IsPumpPower = new PropertyItem(356, Resources.Item_IsPumpPower, ExpertTag);
        public readonly PropertyItem IsPumpPoweringUp = new PropertyItem(357, Resources.Item_IsPumpPoweringUp, ExpertTag);
        public readonly PropertyItem PumpSpeed = new PropertyItem(358, Resources.Item_PumpSpeed, ExpertTag);
        public readonly PropertyItem PumpVoltage = new PropertyItem(359, Resources.Item_PumpVoltage, ExpertTag);
        public readonly PropertyItem PumpCurrent = new PropertyItem(360, Resources.Item_PumpCurrent, ExpertTag);
        public readonly PropertyItem PumpPower = new PropertyItem(361, Resources.Item_PumpPower, ExpertTag);
        /// <summary>
        /// Shown as the pump state formatted with "x", so a state of 26 appears as "1a".
        /// </summary>
        public readonly PropertyItem PumpStatus = new PropertyItem(362, Resources.Item_PumpStatus, ExpertTag);
        
        #endregion

        #region Power Supply

        /// <summary>
        /// The valid band for each rail is passed with its reading in OnMsdDiagnostic. For example,
        /// the 24 V rail is accepted between 21.6 and 27.6.
        /// </summary>
        public readonly PropertyGroup PowerSupplyGroup = new PropertyGroup(Resources.Group_PowerSupply);
        public readonly PropertyItem ProcessorCoreP14 = new PropertyItem(400, Resources.Item_ProcessorCoreP14, ExpertTag);
        public readonly PropertyItem ProcessorFlashP18 = new PropertyItem(401, Resources.Item_ProcessorFlashP18, ExpertTag);
        public readonly PropertyItem ProcessorRomP25 = new PropertyItem(402, Resources.Item_ProcessorRomP25, ExpertTag);
        public readonly PropertyItem ProcessorP33 = new PropertyItem(403, Resources.Item_ProcessorP33, ExpertTag);
        public readonly PropertyItem AnalogPartP5 = new PropertyItem(404, Resources.Item_AnalogPartP5, ExpertTag);
        public readonly PropertyItem DigitalPartP5 = new PropertyItem(405, Resources.Item_DigitalPartP5, ExpertTag);
        public readonly PropertyItem VacuumP12 = new PropertyItem(406, Resources.Item_VacuumP12, ExpertTag);
        public readonly PropertyItem AnalogPartP15 = new PropertyItem(407, Resources.Item_AnalogPartP15, ExpertTag);
        public readonly PropertyItem AnalogPartN15 = new PropertyItem(408, Resources.Item_AnalogPartN15, ExpertTag);
        public readonly PropertyItem PowerSupplyP24 = new PropertyItem(409, Resources.Item_PowerSupplyP24, ExpertTag);
        public readonly PropertyItem LensesP150 = new PropertyItem(410, Resources.Item_LensesP150, ExpertTag);
        public readonly PropertyItem LensesN150 = new PropertyItem(411, Resources.Item_LensesN150, ExpertTag);
        public readonly PropertyItem DetectorP19 = new PropertyItem(412, Resources.Item_DetectorP19, ExpertTag);
        public readonly PropertyItem DetectorN19 = new PropertyItem(413, Resources.Item_DetectorN19, ExpertTag);
        /// <summary>
        /// Added to its group only on old electronics. OnMsdDiagnostic updates it on every
        /// diagnostic all the same.
        /// </summary>
        public readonly PropertyItem GeneratorN24 = new PropertyItem(414, Resources.Item_GeneratorN24, ExpertTag);
        public readonly PropertyItem GeneratorP28 = new PropertyItem(415, Resources.Item_GeneratorP28, ExpertTag);
        public readonly PropertyItem GeneratorP36 = new PropertyItem(416, Resources.Item_GeneratorP36, ExpertTag);
        public readonly PropertyItem GeneratorCurrentP28 = new PropertyItem(417, Resources.Item_GeneratorCurrentP28, ExpertTag);
        public readonly PropertyItem DcBoardP550 = new PropertyItem(418, Resources.Item_DcBoardP550, ExpertTag);
        public readonly PropertyItem DcBoardN550 = new PropertyItem(419, Resources.Item_DcBoardN550, ExpertTag);
        
        #endregion

        #region Temperatures

        public readonly PropertyGroup TemperaturesGroup = new PropertyGroup(Resources.Group_Temperatures);
        /// <summary>
        /// Clamped to 0..350, so 400 is stored as 350. An edit sends a Method that carries only
        /// this temperature and starts a scan. The transfer line row below behaves the same way
        /// with a 0..400 range.
        /// </summary>
        public readonly PropertyItem<double> IonSourceTemperature = new PropertyItem<double>(450, Resources.Item_IonSourceTemperature, FoundationTag, _ => ((double)_).ToRange(0, 350));
        public readonly PropertyItem<double> TransferLineTemperature = new PropertyItem<double>(451, Resources.Item_TransferLineTemperature, FoundationTag, _ => ((double)_).ToRange(0, 400));
        public readonly PropertyItem RfGeneratorTemperature = new PropertyItem(452, Resources.Item_RfGeneratorTemperature, FoundationTag);
        public readonly PropertyItem RfDetectorTemperature = new PropertyItem(453, Resources.Item_RfDetectorTemperature, FoundationTag);
        public readonly PropertyItem MainBoardTemperature = new PropertyItem(454, Resources.Item_MainBoardTemperature, FoundationTag);
        public readonly PropertyItem VacuumBoardTemperature = new PropertyItem(455, Resources.Item_VacuumBoardTemperature, FoundationTag);
        public readonly PropertyItem TmpControllerTemperature = new PropertyItem(456, Resources.Item_TmpControllerTemperature, FoundationTag);
        public readonly PropertyItem TmpEngineTemperature = new PropertyItem(457, Resources.Item_TmpEngineTemperature, FoundationTag);

        #endregion

        #region Generator

        public readonly PropertyGroup GeneratorGroup = new PropertyGroup(Resources.Group_Generator);
        /// <summary>
        /// Read back from the RfPwrEn digital flag as a measured-style target. A user edit sets or
        /// clears that same flag on the device.
        /// </summary>
        public readonly PropertyItem<bool> IsGeneratorOn = new PropertyItem<bool>(500, Resources.Item_IsGeneratorOn, ExpertTag);
        /// <summary>
        /// Clamped to 700..1150, so 1200 is stored as 1150. An edit writes the Frequency field of
        /// the configuration block. After each queue step the value is refreshed from the device
        /// without being sent again.
        /// </summary>
        public readonly PropertyItem<double> GeneratorFrequency = new PropertyItem<double>(501, Resources.Item_GeneratorFrequency, ExpertTag, _ => ((double)_).ToRange(700, 1150));
        public readonly PropertyItem<Polarity> RodsPolarity = new PropertyItem<Polarity>(502, Resources.Item_RodsPolarity, ExpertTag);
        /// <summary>
        /// The initial target is 800 scan units, well inside the 1..20000 clamp.
        /// </summary>
        public readonly PropertyItem<double> GeneratorScanRate = new PropertyItem<double>(503, Resources.Item_GeneratorScanRate, ExpertTag, _ => ((double)_).ToRange(1, 20000)) { TargetValue = 800 };
        public readonly PropertyItem IsGeneratorFeedback = new PropertyItem(504, Resources.Item_IsGeneratorFeedback, ExpertTag);
        public readonly PropertyItem IsGeneratorOverload = new PropertyItem(505, Resources.Item_IsGeneratorOverload, ExpertTag);

        #endregion

        #region Gas

        public readonly PropertyGroup GasGroup = new PropertyGroup(Resources.Group_Gas);
        public readonly PropertyItem<IonizationType> IonizationType = new PropertyItem<IonizationType>(550, Resources.Item_IonizationType, FoundationTag);
        /// <summary>
        /// Assigned in the constructor because its visibility predicate reads GasReagentChannel and
        /// IsCiPresent, which are instance members. The flow and channel fields below are assigned
        /// there for the same reason.
        /// </summary>
        public readonly PropertyItem<GasReagent> GasReagentType;
        public readonly PropertyItem<double> GasReagentFlow;
        public readonly PropertyItem<LetterAb> GasReagentChannel;
        /// <summary>
        /// Filled from the CalGas1 and CalGas2 valve flags. A user edit calls Msd.SetCalibrationGas
        /// with the chosen value.
        /// </summary>
        public readonly PropertyItem<CalibrationGas> CalibrationGas = new PropertyItem<CalibrationGas>(554, Resources.Item_CalibrationGas, FoundationTag);

        #endregion

        #region Counters

        public readonly PropertyGroup CountersGroup = new PropertyGroup(Resources.Group_Counters);
        public readonly PropertyItem TurnOnCount = new PropertyItem(600, Resources.Item_TurnOnCount, ExpertTag);
        public readonly PropertyItem TotalWorkTime = new PropertyItem(601, Resources.Item_TotalWorkTime, ExpertTag);
        /// <summary>
        /// Each counter row holds a reset command as its target and the hours reading as its
        /// measured value. The constructor builds both, and QueryCounters fills the reading.
        /// </summary>
        public readonly PropertyItem<PropertyCommand> TmpTime;
        public readonly PropertyItem<PropertyCommand> ForevacuumPumpTime;
        public readonly PropertyItem<PropertyCommand> IonSourceTime;
        public readonly PropertyItem<PropertyCommand> Cathode1Time;
        public readonly PropertyItem<PropertyCommand> Cathode2Time;
        public readonly PropertyItem<PropertyCommand> MultiplierTime;

        /// <summary>
        /// These rows use the FlashCounters overload of CreateResetCommand. QueryCounters fills
        /// them with SetMeasuredValue and passes the matching FlashCounters maximum.
        /// </summary>
        public readonly PropertyItem<PropertyCommand> TurboPumpOilCartridgeUse;
        public readonly PropertyItem<PropertyCommand> TurboPumpBearingUse;
        public readonly PropertyItem<PropertyCommand> VacuumFluidOfDiffusionPumpAge;
        public readonly PropertyItem<PropertyCommand> ForelinePumpOilUse;
        public readonly PropertyItem<PropertyCommand> ForelinePumpOilAge;
        public readonly PropertyItem<PropertyCommand> OilFreeForelinePumpAge;
        
        #endregion

        #region Network

        public readonly PropertyGroup NetworkGroup = new PropertyGroup(Resources.Group_Network);
        /// <summary>
        /// These three strings are read as they stand by the change-IP command in the constructor.
        /// No conversion or check is applied to them in this class.
        /// </summary>
        public readonly PropertyItem<string> IpAddress = new PropertyItem<string>(700, Resources.Item_IpAddress, FoundationTag);
        public readonly PropertyItem<string> IpAddressMask = new PropertyItem<string>(701, Resources.Item_IpAddressMask, FoundationTag);
        public readonly PropertyItem<string> IpAddressGate = new PropertyItem<string>(702, Resources.Item_IpAddressGate, FoundationTag);

        #endregion
        
        #region Processing

        public readonly PropertyGroup ProcessingGroup = new PropertyGroup(Resources.Group_Processing);
        public readonly PropertyItem<ProcessingType> ProcessingType = new PropertyItem<ProcessingType>(750, Resources.Item_ProcessingType, ExpertTag);
        /// <summary>
        /// Its target is a Calc command that runs CalcNoise. The measured value is the noise
        /// result, or null after a failed measurement; it is also set from queue progress at step
        /// 0.
        /// </summary>
        public readonly PropertyItem<PropertyCommand> AdcNoise;

        #endregion

        #region Versions

        public readonly PropertyGroup VersionsGroup = new PropertyGroup(Resources.Group_Versions);
        public readonly PropertyItem MsdModel = new PropertyItem(800, Resources.Item_MsdModel, FoundationTag);
        public readonly PropertyItem MsdVersion = new PropertyItem(801, Resources.Item_MsdVersion, FoundationTag);
        public readonly PropertyItem MsdFirmware = new PropertyItem(802, Resources.Item_MsdFirmware, FoundationTag);
        public readonly PropertyItem MsdSerial = new PropertyItem(803, Resources.Item_MsdSerial, FoundationTag);
        public readonly PropertyItem VacuumBoard = new PropertyItem(804, Resources.Group_VacuumBoard, FoundationTag);
        public readonly PropertyItem LoaderFirmware = new PropertyItem(805, Resources.Item_LoaderFirmware, FoundationTag);
        /// <summary>
        /// Updated from the pump's Name, and the next row from its Version, whenever the pump
        /// object raises PropertyChanged or a device is connected.
        /// </summary>
        public readonly PropertyItem TmpModel = new PropertyItem(806, Resources.Item_TmpModel, FoundationTag);
        public readonly PropertyItem TmpFirmware = new PropertyItem(807, Resources.Item_TmpFirmware, FoundationTag);

        #endregion

        #region Status

        public readonly PropertyGroup StatusGroup = new PropertyGroup(Resources.Group_Status);
        /// <summary>
        /// Filled from msd.Status. The row is marked not OK when the stage is Unknown or
        /// ShuttingDown, and the duration row below takes its OK flag from Status.IsHealthy.
        /// </summary>
        public readonly PropertyItem StageType = new PropertyItem(850, Resources.Item_StageType, ExpertTag);
        public readonly PropertyItem StageDuration = new PropertyItem(851, Resources.Item_StageDuration, ExpertTag);
        public readonly PropertyItem Alerts;
        public readonly PropertyItem<PropertyCommand> Alarms;
        /// <summary>
        /// These three switches are read back from the FilOn, DynOn and MultEn digital flags. A
        /// user edit sets or clears the matching flag.
        /// </summary>
        public readonly PropertyItem<bool> IsCathodeOn = new PropertyItem<bool>(900, Resources.Item_IsCathodeOn, ExpertTag);
        public readonly PropertyItem<bool> IsDynodeOn = new PropertyItem<bool>(901, Resources.Item_IsDynodeOn, ExpertTag);
        public readonly PropertyItem<bool> IsMultiplierOn = new PropertyItem<bool>(902, Resources.Item_IsMultiplierOn, ExpertTag);
        
        #endregion

        #region Configuration

        public readonly PropertyGroup ConfigurationGroup = new PropertyGroup(Resources.Group_Configuration);
        /// <summary>
        /// A changed ion source type is also broadcast to other subscribers before it is stored.
        /// </summary>
        public readonly PropertyItem<FlashIonSource> IonSourceType = new PropertyItem<FlashIonSource>(1000, Resources.Item_IonSourceType, ConfigTag, _ =>
            {
                // The converter hands the value through unchanged after publishing it, so this
                // item applies no clamp.
                MessageAggregator.Publish(_);
                return _;
            });
        /// <summary>
        /// A change to this or to IonSourceType writes a new FlashConfiguration built from both
        /// current targets, so the flash always receives the pair together.
        /// </summary>
        public readonly PropertyItem<bool> IsMultiplier3000V = new PropertyItem<bool>(1001, Resources.Item_IsMultiplier3000V, ConfigTag);
        public readonly PropertyItem<Spike3DFilterOp> SpikeFilter = new PropertyItem<Spike3DFilterOp>(1002, Resources.Item_SpikeFilter, ConfigTag);
        /// <summary>
        /// This and the two control flags below are loaded from msd.AppConfig when that property
        /// changes. They are copied back into the config object when it raises OnSave.
        /// </summary>
        public readonly PropertyItem<int> SmoothFilter = new PropertyItem<int>(1003, Resources.Item_SmoothFilter, ConfigTag);
        public readonly PropertyItem<bool> IsMultiplierControl = new PropertyItem<bool>(1004, Resources.Item_IsMultiplierControl, ConfigTag);
        public readonly PropertyItem<bool> IsDynodeControl = new PropertyItem<bool>(1005, Resources.Item_IsDynodeControl, ConfigTag);

        #endregion

        #region IonRatio

        /// <summary>
        /// No items are added to this group here; it is still yielded last by Groups.
        /// </summary>
        public readonly PropertyGroup IonRatioGroup = new PropertyGroup(Resources.Group_IonRatio);

        #endregion

        #endregion

        /// <summary>
        /// Backing field for Msd. It is written only by the Msd setter, which moves event
        /// subscriptions from the old device to the new one.
        /// </summary>
        private Communication.Msd _msd;
        private Tune _tune;

        /// <summary>
        /// Subscribes to queue progress and feature messages, then fills each group in display
        /// order. Items whose converters or predicates reach instance members are created here,
        /// between the AddPropertyItem calls of their neighbours, so that row order stays as
        /// declared.
        /// </summary>
        public PropertyItems()
        {
            MessageAggregator.Subscribe<QueueProgress>(this);
            MessageAggregator.Subscribe<Features>(this);

            // AddPropertyItem order inside a group is the row order. ElectronLensVoltage is
            // created between the ElectronsEnergy and EmissionCurrent adds to keep its place.
            IonSourceGroup.AddPropertyItem(ElectronsEnergy);
            // This is built in the constructor because the lower bound depends on the connected
            // hardware. When HardVersion is 1 the range is 1..130; otherwise it is -130..130.
            // HardVersion is read at clamp time, not at construction.
            ElectronLensVoltage = new PropertyItem<double>(101, Resources.Item_ElectronLensVoltage, ExpertTag, _ => ((double)_).ToRange(HardVersion == 1u ? 1 : -130, 130));
            IonSourceGroup.AddPropertyItem(ElectronLensVoltage);
            IonSourceGroup.AddPropertyItem(EmissionCurrent);
            IonSourceGroup.AddPropertyItem(Lens1Voltage);
            IonSourceGroup.AddPropertyItem(Lens2Voltage);
            IonSourceGroup.AddPropertyItem(Lens3Voltage);
            IonSourceGroup.AddPropertyItem(PrefilterOffset);
            IonSourceGroup.AddPropertyItem(IonOffsetMin);
            IonSourceGroup.AddPropertyItem(IonOffsetMax);
            IonSourceGroup.AddPropertyItem(MassFilterVoltage);
            IonSourceGroup.AddPropertyItem(PrefilterVoltage);
            IonSourceGroup.AddPropertyItem(IonizationPolarity);
            IonSourceGroup.AddPropertyItem(CathodeNumber);
            IonSourceGroup.AddPropertyItem(IsCathodeOk);
            IonSourceGroup.AddPropertyItem(IsCathodeRegulation);

            DetectorGain = new PropertyItem<double>(150, Resources.Item_DetectorGain, ExpertTag, _ =>
                {
                    // Gain is clamped to 1E4..5E6 before the voltage is derived, so a value like
                    // 1E7 becomes 5E6.
                    var newValue = ((double)_).ToRange(1E4, 5E6);
                    // Setting the gain pushes the matching multiplier voltage as a measured-style
                    // target. Because of that, the target-change handler skips it, and the
                    // MultiplierVoltage branch does not run and recompute the gain back.
                    MultiplierVoltage.SetTargetValueAsMeasured(Math.Round(Tune.CalcMultiplierVoltage(newValue)));
                    return newValue;
                });
            DetectorGroup.AddPropertyItem(DetectorGain);
            DetectorGroup.AddPropertyItem(MultiplierVoltage);
            DetectorGroup.AddPropertyItem(MultiplierCurrent);
            DetectorGroup.AddPropertyItem(DynodeVoltage);
            DetectorGroup.AddPropertyItem(DynodeCurrent);
            DetectorGroup.AddPropertyItem(BenderVoltage);

            CommonGroup.AddPropertyItem(MaxMass);
            CommonGroup.AddPropertyItem(DcRfGain);
            CommonGroup.AddPropertyItem(SlowScanRate);
            CommonGroup.AddPropertyItem(FastScanRate);

            ResolutionGroup.AddPropertyItem(ResolutionSlope);
            ResolutionGroup.AddPropertyItem(SlowResolutionIntercept);
            ResolutionGroup.AddPropertyItem(FastResolutionIntercept);

            MassesGroup.AddPropertyItem(MassSlope);
            MassesGroup.AddPropertyItem(SlowMassIntercept);
            MassesGroup.AddPropertyItem(FastMassIntercept);

            // The first lambda is the action and the second decides whether the command is
            // enabled. The same IsMsdIdle check is used by every command built in this
            // constructor.
            VacuumBoardGroup.Commands.Add(new PropertyCommand(Resources.Cmd_VacuumInterlock, _ => Msd.VacuumInterlock(), _ => IsMsdIdle));
            VacuumBoardGroup.AddPropertyItem(FanSpeed);
            VacuumBoardGroup.AddPropertyItem(Vacuum);
            VacuumBoardGroup.AddPropertyItem(ForeVacuum);
            VacuumBoardGroup.AddPropertyItem(IsDeepVacuumGaugeOn);
            VacuumBoardGroup.AddPropertyItem(DeepVacuum);
            VacuumBoardGroup.AddPropertyItem(PumpType);
            VacuumBoardGroup.AddPropertyItem(IsPumpPower);
            VacuumBoardGroup.AddPropertyItem(IsPumpPoweringUp);
            VacuumBoardGroup.AddPropertyItem(PumpSpeed);
            VacuumBoardGroup.AddPropertyItem(PumpVoltage);
            VacuumBoardGroup.AddPropertyItem(PumpCurrent);
            VacuumBoardGroup.AddPropertyItem(PumpPower);
            VacuumBoardGroup.AddPropertyItem(PumpStatus);

            PowerSupplyGroup.AddPropertyItem(ProcessorCoreP14);
            PowerSupplyGroup.AddPropertyItem(ProcessorFlashP18);
            PowerSupplyGroup.AddPropertyItem(ProcessorRomP25);
            PowerSupplyGroup.AddPropertyItem(ProcessorP33);
            PowerSupplyGroup.AddPropertyItem(AnalogPartP5);
            PowerSupplyGroup.AddPropertyItem(DigitalPartP5);
            PowerSupplyGroup.AddPropertyItem(VacuumP12);
            PowerSupplyGroup.AddPropertyItem(AnalogPartP15);
            PowerSupplyGroup.AddPropertyItem(AnalogPartN15);
            PowerSupplyGroup.AddPropertyItem(PowerSupplyP24);
            PowerSupplyGroup.AddPropertyItem(LensesP150);
            PowerSupplyGroup.AddPropertyItem(LensesN150);
            PowerSupplyGroup.AddPropertyItem(DetectorP19);
            PowerSupplyGroup.AddPropertyItem(DetectorN19);
            // The N24 and P36 rails exist only in the old-electronics group. Their diagnostic
            // values are still written each cycle but are not listed otherwise.
            if (IsElectronicsOld)
                PowerSupplyGroup.AddPropertyItem(GeneratorN24);
            // GeneratorP28 is added on every electronics version. Only its N24 and P36 neighbours
            // depend on IsElectronicsOld.
            PowerSupplyGroup.AddPropertyItem(GeneratorP28);
            if (IsElectronicsOld)
                PowerSupplyGroup.AddPropertyItem(GeneratorP36);
            PowerSupplyGroup.AddPropertyItem(GeneratorCurrentP28);
            PowerSupplyGroup.AddPropertyItem(DcBoardP550);
            PowerSupplyGroup.AddPropertyItem(DcBoardN550);

            TemperaturesGroup.AddPropertyItem(IonSourceTemperature);
            TemperaturesGroup.AddPropertyItem(TransferLineTemperature);
            TemperaturesGroup.AddPropertyItem(RfGeneratorTemperature);
            TemperaturesGroup.AddPropertyItem(RfDetectorTemperature);
            TemperaturesGroup.AddPropertyItem(MainBoardTemperature);
            TemperaturesGroup.AddPropertyItem(VacuumBoardTemperature);
            TemperaturesGroup.AddPropertyItem(TmpControllerTemperature);
            TemperaturesGroup.AddPropertyItem(TmpEngineTemperature);

            GeneratorGroup.AddPropertyItem(IsGeneratorOn);
            GeneratorGroup.AddPropertyItem(GeneratorFrequency);
            GeneratorGroup.AddPropertyItem(RodsPolarity);
            GeneratorGroup.AddPropertyItem(GeneratorScanRate);
            GeneratorGroup.AddPropertyItem(IsGeneratorFeedback);
            GeneratorGroup.AddPropertyItem(IsGeneratorOverload);

            GasGroup.AddPropertyItem(IonizationType);
            // These visibility predicates read GasReagentChannel and GasReagentType through the
            // lambda. That works because the predicates are evaluated later, after all fields are
            // assigned.
            GasReagentType = new PropertyItem<GasReagent>(551, Resources.Item_GasReagentType, new PropertyItemTag(() => GasReagentChannel.TargetValue != LetterAb.None && IsCiPresent));
            GasGroup.AddPropertyItem(GasReagentType);
            // Flow limits depend on the reagent currently selected. None forces 0, and reagents
            // not listed pass through unclamped.
            GasReagentFlow = new PropertyItem<double>(552, Resources.Item_GasReagentFlow, new PropertyItemTag(() => GasReagentType.TargetValue != GasReagent.None && IsCiPresent), _ =>
                {
                    // The reagent's target is read at clamp time. For example, with Isobutane
                    // selected 5 becomes 4.7 and 0.1 becomes 0.3; with Methane or Co2 selected 5
                    // becomes 3.
                    switch (GasReagentType.TargetValue)
                    {
                        case GasReagent.None:
                            {
                                return 0;
                            }
                        case GasReagent.Isobutane:
                            {
                                return ((double)_).ToRange(0.3, 4.7);
                            }
                        case GasReagent.Methane:
                            {
                                return ((double)_).ToRange(0.3, 3);
                            }
                        case GasReagent.Co2:
                            {
                                return ((double)_).ToRange(0.3, 3);
                            }
                        default:
                            {
                                return _;
                            }
                    }
                });
            GasGroup.AddPropertyItem(GasReagentFlow);
            // Created after the reagent type and flow rows even though their predicates read it.
            // Its own predicate shows it whenever a CI unit is reported.
            GasReagentChannel = new PropertyItem<LetterAb>(553, Resources.Item_GasReagentChannel, new PropertyItemTag(() => IsCiPresent));
            GasGroup.AddPropertyItem(GasReagentChannel);
            GasGroup.AddPropertyItem(CalibrationGas);

            // Refresh re-reads all counters through QueryCounters. It is enabled only while
            // IsMsdIdle holds.
            CountersGroup.Commands.Add(new PropertyCommand(Resources.Cmd_Refresh, _ => QueryCounters(), _ => IsMsdIdle));
            CountersGroup.AddPropertyItem(TurnOnCount);
            CountersGroup.AddPropertyItem(TotalWorkTime);
            // TimeSpan.MaxValue marks the single counter this command resets. The other fields
            // keep their defaults.
            TmpTime = new PropertyItem<PropertyCommand>(602, Resources.Item_TmpTime, ExpertTag) { TargetValue = CreateResetCommand(new VacuumCounters { Pump = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(TmpTime);
            ForevacuumPumpTime = new PropertyItem<PropertyCommand>(603, Resources.Item_ForevacuumPumpTime, ExpertTag) { TargetValue = CreateResetCommand(new VacuumCounters { Oil = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(ForevacuumPumpTime);
            IonSourceTime = new PropertyItem<PropertyCommand>(604, Resources.Item_IonSourceTime, ExpertTag) { TargetValue = CreateResetCommand(new VacuumCounters { Ion = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(IonSourceTime);
            Cathode1Time = new PropertyItem<PropertyCommand>(605, Resources.Item_Cathode1Time, ExpertTag) { TargetValue = CreateResetCommand(new VacuumCounters { Fil1 = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(Cathode1Time);
            Cathode2Time = new PropertyItem<PropertyCommand>(606, Resources.Item_Cathode2Time, ExpertTag) { TargetValue = CreateResetCommand(new VacuumCounters { Fil2 = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(Cathode2Time);
            MultiplierTime = new PropertyItem<PropertyCommand>(607, Resources.Item_MultiplierTime, ExpertTag) { TargetValue = CreateResetCommand(new VacuumCounters { Mult = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(MultiplierTime);

            // Same pattern as the vacuum counters: TimeSpan.MaxValue marks the one flash counter
            // that this row's command resets.
            TurboPumpOilCartridgeUse = new PropertyItem<PropertyCommand>(650, Resources.Item_TurboPumpOilCartridgeUse, ExpertTag) { TargetValue = CreateResetCommand(new FlashCounters { TurboPumpOilCartridgeUse = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(TurboPumpOilCartridgeUse);
            TurboPumpBearingUse = new PropertyItem<PropertyCommand>(651, Resources.Item_TurboPumpBearingUse, ExpertTag) { TargetValue = CreateResetCommand(new FlashCounters { TurboPumpBearingUse = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(TurboPumpBearingUse);
            ForelinePumpOilUse = new PropertyItem<PropertyCommand>(652, Resources.Item_ForelinePumpOilUse, ExpertTag) { TargetValue = CreateResetCommand(new FlashCounters { ForelinePumpOilUse = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(ForelinePumpOilUse);
            ForelinePumpOilAge = new PropertyItem<PropertyCommand>(653, Resources.Item_ForelinePumpOilAge, ExpertTag) { TargetValue = CreateResetCommand(new FlashCounters { ForelinePumpOilAge = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(ForelinePumpOilAge);
            VacuumFluidOfDiffusionPumpAge = new PropertyItem<PropertyCommand>(654, Resources.Item_VacuumFluidOfDiffusionPumpAge, ExpertTag) { TargetValue = CreateResetCommand(new FlashCounters { VacuumFluidOfDiffusionPumpAge = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(VacuumFluidOfDiffusionPumpAge);
            OilFreeForelinePumpAge = new PropertyItem<PropertyCommand>(655, Resources.Item_OilFreeForelinePumpAge, ExpertTag) { TargetValue = CreateResetCommand(new FlashCounters { OilFreeForelinePumpAge = TimeSpan.MaxValue }) };
            CountersGroup.AddPropertyItem(OilFreeForelinePumpAge);

            NetworkGroup.Commands.Add(new PropertyCommand(Resources.Cmd_ChangeIpAddress, _ =>
                {
                    // If the device rejects the change, the old connection is kept untouched.
                    if (!Msd.Connection.ChangeIp(Msd.ConnectionInfo.Hostname, IpAddress.TargetValue, IpAddressMask.TargetValue, IpAddressGate.TargetValue))
                        return;

                    // After a successful IP change, the connection is reopened at the new address
                    // on port 5300. The configuration is saved only if the new device object is
                    // non-null.
                    Globals.Msd = Msd.Reconnect(new ConnectionInfo(IpAddress.TargetValue, 5300));
                    // This tests this object's Msd property, not Globals.Msd, which the line above
                    // has just assigned.
                    if (Msd != null)
                        Msd.Connection.SaveConfiguration();
                },
                _ => IsMsdIdle));
            NetworkGroup.AddPropertyItem(IpAddress);
            NetworkGroup.AddPropertyItem(IpAddressMask);
            NetworkGroup.AddPropertyItem(IpAddressGate);

            ProcessingGroup.AddPropertyItem(ProcessingType);
            // Wrapping Calc as a target lets the grid show the command in the same row that shows
            // the measured noise.
            AdcNoise = new PropertyItem<PropertyCommand>(751, Resources.Item_AdcNoise, ExpertTag) { TargetValue = new PropertyCommand(Resources.Cmd_Calc, _ => CalcNoise(), _ => IsMsdIdle) };
            ProcessingGroup.AddPropertyItem(AdcNoise);

            VersionsGroup.AddPropertyItem(MsdModel);
            VersionsGroup.AddPropertyItem(MsdVersion);
            VersionsGroup.AddPropertyItem(MsdFirmware);
            VersionsGroup.AddPropertyItem(MsdSerial);
            VersionsGroup.AddPropertyItem(VacuumBoard);
            VersionsGroup.AddPropertyItem(LoaderFirmware);
            VersionsGroup.AddPropertyItem(TmpModel);
            VersionsGroup.AddPropertyItem(TmpFirmware);

            StatusGroup.AddPropertyItem(StageType);
            StatusGroup.AddPropertyItem(StageDuration);
            // Reset calls ClearAlerts with Alerts.None. The row's text and OK flag come from the
            // Alerts branch of OnMsdPropertyChanged; the Alarms row below works the same way with
            // ClearAlarms.
            Alerts = new PropertyItem<PropertyCommand>(852, Resources.Item_Alerts, ExpertTag) { TargetValue = new PropertyCommand(Resources.Cmd_Reset, _ => Msd.ClearAlerts(Communication.Alerts.None), _ => IsMsdIdle) };
            StatusGroup.AddPropertyItem(Alerts);
            Alarms = new PropertyItem<PropertyCommand>(853, Resources.Item_Alarms, ExpertTag) { TargetValue = new PropertyCommand(Resources.Cmd_Reset, _ => Msd.ClearAlarms(AlarmsState.None), _ => IsMsdIdle) };
            StatusGroup.AddPropertyItem(Alarms);
            StatusGroup.AddPropertyItem(IsCathodeOn);
            StatusGroup.AddPropertyItem(IsDynodeOn);
            StatusGroup.AddPropertyItem(IsMultiplierOn);

            ConfigurationGroup.AddPropertyItem(IonSourceType);
            ConfigurationGroup.AddPropertyItem(IsMultiplier3000V);
            ConfigurationGroup.AddPropertyItem(SpikeFilter);
            ConfigurationGroup.AddPropertyItem(SmoothFilter);
            ConfigurationGroup.AddPropertyItem(IsMultiplierControl);
            ConfigurationGroup.AddPropertyItem(IsDynodeControl);
        }

        /// <summary>
        /// An iterator, so each enumeration yields the groups again in this fixed order. Callers
        /// flatten it with SelectMany, so this order also sets the order of visibility callbacks
        /// and of handler attach and detach.
        /// </summary>
        public IEnumerable<PropertyGroup> Groups
        {
            get
            {
                yield return IonSourceGroup;
                yield return DetectorGroup;
                yield return CommonGroup;
                yield return ResolutionGroup;
                yield return MassesGroup;
                yield return VacuumBoardGroup;
                yield return PowerSupplyGroup;
                yield return TemperaturesGroup;
                yield return GeneratorGroup;
                yield return GasGroup;
                yield return CountersGroup;
                yield return NetworkGroup;
                yield return ProcessingGroup;
                yield return VersionsGroup;
                yield return StatusGroup;
                yield return ConfigurationGroup;
                yield return IonRatioGroup;
            }
        }

        /// <summary>
        /// The bool is the computed visibility: the item's features are present in Globals.Features
        /// and its own predicate passes.
        /// </summary>
        public event Action<PropertyItem, bool> VisibilityChanged;

        public Communication.Msd Msd
        {
            get
            {
                return _msd;
            }
            set
            {
                // Assigning the same instance does nothing, so subscriptions are not doubled. The
                // old device's three event sources are detached before the field is replaced, so
                // stale events stop arriving.
                if (_msd == value) return;
                // Only the three PropertyChanged sources are detached from the old device. Item
                // handlers are left attached until the try block below.
                if (_msd != null)
                {
                    _msd.Status.PropertyChanged -= OnMsdPropertyChanged;
                    _msd.TurboMolecularPump.PropertyChanged -= OnMsdPropertyChanged;
                    _msd.PropertyChanged -= OnMsdPropertyChanged;
                }

                _msd = value;
                // When null is assigned, the method returns before the try block. Old readings
                // stay on screen, and edits stop at the IsMsdIdle check in the change handler.
                if (value == null)
                    return;

                // Attached before the first manual refresh, so events that the new device raises
                // during OnMsdConnected are handled too.
                _msd.Status.PropertyChanged += OnMsdPropertyChanged;
                _msd.TurboMolecularPump.PropertyChanged += OnMsdPropertyChanged;
                _msd.PropertyChanged += OnMsdPropertyChanged;

                // While cached readings are cleared and the first measurements are taken, the
                // target-change handler is detached. This keeps values that arrive while
                // connecting from being sent back to the new device. The finally block reattaches
                // the handler even if OnMsdConnected throws.
                try
                {
                    // сбрасываем адсорбированное с принибров
                    foreach (var item in Groups.SelectMany(_ => _.Items))
                    {
                        // Removing the handler first keeps repeated connects from stacking
                        // duplicate subscriptions. Removing a handler that is not attached does
                        // nothing.
                        item.PropertyChanged -= OnPropertyItemTargetValueChanged;
                        // Clearing both value and OK flag blanks each row, so readings from the
                        // previous device are not mistaken for new ones.
                        item.MeasuredValue = null;
                        item.IsMeasuredValueOk = null;
                    }

                    // в любом случае измеряем доступные параметры
                    OnMsdConnected(value);
                    // Alerts and Alarms may not raise change events straight after a connect, so
                    // they are pulled once by hand to fill the status rows.
                    OnMsdPropertyChanged(value, new PropertyChangedEventArgs(nameof(value.Alerts)));
                    OnMsdPropertyChanged(value, new PropertyChangedEventArgs(nameof(value.Alarms)));
                }
                finally
                {
                    // Reattached to every item returned by Groups, including rows that the
                    // constructor did not add because of IsElectronicsOld.
                    foreach (var item in Groups.SelectMany(_ => _.Items))
                    {
                        item.PropertyChanged += OnPropertyItemTargetValueChanged;
                    }
                }
            }
        }

        private bool IsMsdIdle
        {
            // Commands are enabled only when a device is attached and the global receive gate is
            // open.
            get { return Msd != null && Globals.CanMsdRecieve; }
        }

        /// <summary>
        /// Setting a tune shows its values.
        /// </summary>
        public Tune Tune
        {
            get { return _tune; }
            set
            {
                // A null tune is stored, but nothing is read from it, so the rows keep the values
                // of the last tune.
                _tune = value;
                if (value != null)
                    this.ReadFromTune(value);
            }
        }

        internal bool IsCiPresent
        {
            get
            {
                // The check is false until the first diagnostic arrives, which keeps CI items
                // hidden before then.
                return Msd != null && 
                       Msd.Diagnostic != null && 
                       Msd.Diagnostic.Vacuum.Config.HasFlag(DiagnosticReadableVacuumConfig.CiPresent);
            }
        }

        /// <summary>
        /// Static, so the DcRfGain and intercept converters can use it from field initializers, and
        /// the constructor can use it to choose which power-supply rows to add.
        /// </summary>
        internal static bool IsElectronicsOld
        {
            get { return Communication.Msd.IsElectronicsOld; }
        }

        private uint HardVersion
        {
            get
            {
                // The default is 0 when no identify data exists. Any value other than 1 gives the
                // wide lens range.
                if (Msd == null || Msd.Connection.Identify == null)
                    return 0;
                return Msd.Connection.Identify.HardVersion;
            }
        }        

        /// <summary>
        /// HasFlag is true only when every bit of item.Features() is set in Globals.Features, and
        /// it is true for a zero value. So a row is hidden when a required feature is missing or
        /// when its own predicate fails.
        /// </summary>
        private void UpdateVisibility()
        {
            // If no view listens for visibility changes, the items are not walked at all.
            if (VisibilityChanged == null)
                return;

            foreach(var item in Groups.SelectMany(_ => _.Items))
                VisibilityChanged(item, Globals.Features.HasFlag(item.Features()) && item.IsVisible());
        }

        /// <summary>
        /// Shows at once what the instrument reports: stage, pump, application settings,
        /// diagnostic and counters.
        /// </summary>
        private void OnMsdConnected(Communication.Msd msd)
        {
            OnMsdPropertyChanged(msd.Status, new PropertyChangedEventArgs(nameof(msd.Status.Stage)));
            OnMsdPropertyChanged(msd.TurboMolecularPump, new PropertyChangedEventArgs(nameof(msd.TurboMolecularPump.Name)));
            OnMsdPropertyChanged(msd, new PropertyChangedEventArgs(nameof(msd.AppConfig)));
            OnMsdPropertyChanged(msd, new PropertyChangedEventArgs(nameof(msd.Diagnostic)));
            QueryCounters();
            UpdateVisibility();
        }

        /// <summary>
        /// Does nothing without a device. Otherwise it measures noise, writes the result or null
        /// into the AdcNoise row, and then restores the ion source DACs.
        /// </summary>
        private void CalcNoise()
        {
            if (Msd == null)
                return;

            // After the noise measurement, the ion source DACs are rewritten from the current
            // targets, because the measurement method may leave them set to other values. A failed
            // measurement shows an empty value.
            AdcNoise.MeasuredValue = Msd.SendMethodAndCalcNoise(out var noise) ? noise : (int?)null;

            // The five channels rewritten are the ones the change handler writes directly:
            // electron energy, electron lens and lenses 1 to 3.
            var conn = Msd.Connection;
            conn.SetDac(DacChannel.ElEnergy, ElectronsEnergy.TargetValue);
            conn.SetDac(DacChannel.ElecLens, ElectronLensVoltage.TargetValue);
            conn.SetDac(DacChannel.Lens1, Lens1Voltage.TargetValue);
            conn.SetDac(DacChannel.Lens2Gate, Lens2Voltage.TargetValue);
            conn.SetDac(DacChannel.Lens3, Lens3Voltage.TargetValue);
        }

        /// <summary>
        /// Reads the device counters into the counter rows, then the flash counters and flash
        /// configuration. Both the refresh command and each reset command call it.
        /// </summary>
        private void QueryCounters()
        {
            if (Msd == null)
                return;

            var counters = Msd.Connection.QueryCounters();
            // If the device gives no counters, every displayed value keeps its previous reading.
            if (counters == null)
                return;

            // Shown as the raw Power count. The time rows below are rendered with "F0".
            TurnOnCount.MeasuredValue = counters.Power;
            // Hours are rounded to whole numbers, so for example 12.6 h shows as "13".
            TotalWorkTime.MeasuredValue = counters.All.TotalHours.ToString("F0");
            TmpTime.MeasuredValue = counters.Pump.TotalHours.ToString("F0");
            ForevacuumPumpTime.MeasuredValue = counters.Oil.TotalHours.ToString("F0");
            IonSourceTime.MeasuredValue = counters.Ion.TotalHours.ToString("F0");
            Cathode1Time.MeasuredValue = counters.Fil1.TotalHours.ToString("F0");
            Cathode2Time.MeasuredValue = counters.Fil2.TotalHours.ToString("F0");
            MultiplierTime.MeasuredValue = counters.Mult.TotalHours.ToString("F0");

            // The flash counters are derived from the device counters just read. When they are
            // missing, the flash-based rows and configuration are left as they were.
            var flash = Msd.Flash.QueryCounters(counters);
            if (flash == null)
                return;

            // Each call passes 0 and the matching FlashCounters maximum as its last two arguments
            // in the same unit as the value: TotalHours for the use rows and TotalMonths for the
            // age rows below.
            TurboPumpOilCartridgeUse.SetMeasuredValue(flash.TurboPumpOilCartridgeUse.TotalHours, "F0", 0, FlashCounters.MaxTurboPumpOilCartridgeUse.TotalHours);
            TurboPumpBearingUse.SetMeasuredValue(flash.TurboPumpBearingUse.TotalHours, "F0", 0, FlashCounters.MaxTurboPumpBearingUse.TotalHours);
            ForelinePumpOilUse.SetMeasuredValue(flash.ForelinePumpOilUse.TotalHours, "F0", 0, FlashCounters.MaxForelinePumpOilUse.TotalHours);
            ForelinePumpOilAge.SetMeasuredValue(flash.ForelinePumpOilAge.TotalMonths(), "F0", 0,FlashCounters.MaxForelinePumpOilAge.TotalMonths());
            VacuumFluidOfDiffusionPumpAge.SetMeasuredValue(flash.VacuumFluidOfDiffusionPumpAge.TotalMonths(), "F0", 0, FlashCounters.MaxVacuumFluidOfDiffusionPumpAge.TotalMonths());
            OilFreeForelinePumpAge.SetMeasuredValue(flash.OilFreeForelinePumpAge.TotalMonths(), "F0", 0, FlashCounters.MaxOilFreeForelinePumpAge.TotalMonths());

            // Written as measured-style targets, so reading the flash configuration does not
            // trigger a new flash write through the change handler.
            IonSourceType.SetTargetValueAsMeasured(flash.Configuration.IonSource);
            IsMultiplier3000V.SetTargetValueAsMeasured(flash.Configuration.Flags.HasFlag(FlashFlags.Multiplier3000V));
        }

        /// <summary>
        /// One decimal place, so 12.345 is shown as "12.3" and 200 as "200.0".
        /// </summary>
        private const string Format = "F1";
        /// <summary>
        /// Copies one diagnostic snapshot into the measured values and read-back targets of the
        /// rows. Electron energy shows the absolute readback while its target is below 130 and
        /// echoes the target otherwise. For example, target 70 with readback -69.8 shows 69.8, and
        /// target 200 shows 200.0.
        /// </summary>
        private void OnMsdDiagnostic(DiagnosticReadable diagnostic)
        {
            // ионный источник
            ElectronsEnergy.SetMeasuredValue(ElectronsEnergy.TargetValue < 130 ? Math.Abs(diagnostic.Voltages.EeRb) : ElectronsEnergy.TargetValue, Format);
            // The tolerance is 2% of the target with a floor of 0.5. For example, a 100 V target
            // allows ±2 V, and a 10 V target allows ±0.5 V.
            ElectronLensVoltage.SetMeasuredValue(diagnostic.Voltages.ElecLensRb, Format, Math.Max(0.5, Math.Abs(ElectronLensVoltage.TargetValue) * 0.02));
            EmissionCurrent.SetMeasuredValue(diagnostic.Voltages.ECurr, Format);
            Lens1Voltage.SetMeasuredValue(diagnostic.Voltages.Lens1Rb, Format, Math.Max(0.5, Math.Abs(Lens1Voltage.TargetValue) * 0.02));
            Lens2Voltage.SetMeasuredValue(diagnostic.Voltages.Lens2GateRb, Format, Math.Max(0.5, Math.Abs(Lens2Voltage.TargetValue) * 0.02));
            Lens3Voltage.SetMeasuredValue(diagnostic.Voltages.Lens3Rb, Format, Math.Max(0.5, Math.Abs(Lens3Voltage.TargetValue) * 0.02));
            // The mass filter row shows the mean of the two rod readbacks, so 10.0 and 10.4 give
            // 10.2.
            MassFilterVoltage.SetMeasuredValue((diagnostic.Voltages.RodARb + diagnostic.Voltages.RodBRb) / 2, Format);
            PrefilterVoltage.SetMeasuredValue(diagnostic.Voltages.PrefOffsRb, Format);
            CathodeNumber.SetTargetValueAsMeasured(diagnostic.DigitalInOuts.HasFlag(DigitalState.FilSel) ? Number12.Two : Number12.One);
            // The inner assignment sets IsMeasuredValueOk first, and its Value then picks the
            // text, so the OK flag and the Yes/No text cannot disagree. Vacuum and pump power
            // below use the same form.
            IsCathodeOk.MeasuredValue = (IsCathodeOk.IsMeasuredValueOk = diagnostic.DigitalInOuts.HasFlag(DigitalState.FilOk)).Value ? Resources.Msg_Yes : Resources.Msd_No;
            IsCathodeRegulation.MeasuredValue = diagnostic.DigitalInOuts.HasFlag(DigitalState.FilReg) ? Resources.Msg_Yes : Resources.Msd_No;

            // детектор
            MultiplierVoltage.SetMeasuredValue(diagnostic.Voltages.MultVFb, Format, diagnostic.DigitalInOuts.HasFlag(DigitalState.MultEn) ? (bool?)(Math.Abs(Math.Abs(diagnostic.Voltages.MultVFb) - MultiplierVoltage.TargetValue) < 20) : null);
            // The multiplier voltage written just before is judged only while MultEn is set. For
            // example, target 1500 with readback -1512 gives a gap of 12 and is OK, while 1530
            // gives 30 and is not; with MultEn clear the OK flag is null.
            MultiplierCurrent.SetMeasuredValue(diagnostic.Voltages.MultCFb, Format);
            // The dynode is checked against a fixed 10000 magnitude with a tolerance of ±150, and
            // only while it is on.
            DynodeVoltage.SetMeasuredValue(diagnostic.Voltages.DynodeVRb, Format, diagnostic.DigitalInOuts.HasFlag(DigitalState.DynOn) ? (bool?)(Math.Abs(Math.Abs(diagnostic.Voltages.DynodeVRb) - 10000) < 150) : null);
            DynodeCurrent.SetMeasuredValue(diagnostic.Voltages.DynodeCRb, Format);
            BenderVoltage.SetMeasuredValue(diagnostic.Voltages.BenderRb, Format, -15);

            // вакуумная плата
            FanSpeed.SetMeasuredValue(diagnostic.Vacuum.Fan, Format);
            // OK and text both follow the VacOk state flag. The fore-vacuum row below takes its OK
            // flag from FpOk.
            Vacuum.MeasuredValue = (Vacuum.IsMeasuredValueOk = diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.VacOk)).Value ? Resources.Msd_Normal : Resources.Msd_Failed;
            ForeVacuum.SetMeasuredValue((double)diagnostic.Voltages.CgOutFb, Format, diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.FpOk));
            // Empty text while the IgOn flag is clear, so an idle gauge shows no stale number.
            DeepVacuum.MeasuredValue = diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.IgOn) ? diagnostic.Voltages.IgOutFb.ToString(Format) : string.Empty;
            PumpType.MeasuredValue = diagnostic.Vacuum.Config.HasFlag(DiagnosticReadableVacuumConfig.TurboPresent) ? Resources.Pump_Tmp : Resources.Pump_Diffusion;
            IsPumpPower.MeasuredValue = (IsPumpPower.IsMeasuredValueOk = diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.PumpOk)).Value ? Resources.Msd_Normal : Resources.Msd_Failed;
            IsPumpPoweringUp.MeasuredValue = diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.PumpOn) ? Resources.Msg_Yes : Resources.Msd_No;
            // The speed comes from the pump object, not from the diagnostic, and is marked OK by
            // the PumpRdy flag.
            PumpSpeed.SetMeasuredValue(Msd.TurboMolecularPump.RotationPercent, Format, diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.PumpRdy));
            PumpVoltage.SetMeasuredValue(diagnostic.Tmp.LinkVoltage, Format);
            PumpCurrent.SetMeasuredValue(diagnostic.Tmp.LinkCurrent, Format);
            PumpPower.SetMeasuredValue(diagnostic.Tmp.LinkPower, Format);
            // The pump state number is shown in lowercase hex.
            PumpStatus.MeasuredValue = diagnostic.Tmp.State.ToString("x");

            // платы питания
            ProcessorCoreP14.SetMeasuredValue(diagnostic.Voltages.VCore, format: Format, minValue: 1.2, maxValue: 1.6);
            // Two valid bands are allowed, 1.6–2.0 or 3.1–3.5.
            ProcessorFlashP18.SetMeasuredValue(diagnostic.Voltages.VFlash, format: Format,
                isMeasuredValueOk: diagnostic.Voltages.VFlash.IsInRange(1.6, 2.0) || diagnostic.Voltages.VFlash.IsInRange(3.1, 3.5));
            // Each rail is judged against its own band. For example, the ROM rail at 2.5 lies
            // inside 2.2..2.7, while 2.8 does not.
            ProcessorRomP25.SetMeasuredValue(diagnostic.Voltages.VOtp, format: Format, minValue: 2.2, maxValue: 2.7);
            ProcessorP33.SetMeasuredValue(diagnostic.Voltages.VCc, format: Format, minValue: 3.1, maxValue: 3.5);
            AnalogPartP5.SetMeasuredValue(diagnostic.Temperatures.PsP5Va, format: Format, minValue: 4.6, maxValue: 5.4);
            DigitalPartP5.SetMeasuredValue(diagnostic.Voltages.PsP5VRb, format: Format, minValue: 4.6, maxValue: 5.4);
            VacuumP12.SetMeasuredValue(diagnostic.Vacuum.PsP12VRb, format: Format, minValue: 11, maxValue: 13);
            AnalogPartP15.SetMeasuredValue(diagnostic.Voltages.PsP15VRb, format: Format, minValue: 13.5, maxValue: 16.5);
            AnalogPartN15.SetMeasuredValue(diagnostic.Voltages.PsN15VRb, format: Format, minValue: -16.5, maxValue: -13.5);
            PowerSupplyP24.SetMeasuredValue(diagnostic.Voltages.PsP24VRb, format: Format, minValue: 21.6, maxValue: 27.6);
            LensesP150.SetMeasuredValue(diagnostic.Voltages.PsP150VRb, format: Format, minValue: 135, maxValue: 170);
            LensesN150.SetMeasuredValue(diagnostic.Voltages.PsN150VRb, format: Format, minValue: -170, maxValue: -135);
            DetectorP19.SetMeasuredValue(diagnostic.Voltages.PsP19VRb, format: Format, minValue: 17.2, maxValue: 20.8);
            DetectorN19.SetMeasuredValue(diagnostic.Voltages.PsN19VRb, format: Format, minValue: -20.8, maxValue: -17.2);
            GeneratorN24.SetMeasuredValue(diagnostic.Voltages.PsN24VRb, format: Format, minValue: -27.6, maxValue: -21.6);
            GeneratorP28.SetMeasuredValue(diagnostic.Voltages.PsP28VRb, format: Format, minValue: 25.2, maxValue: 30.8);
            GeneratorP36.SetMeasuredValue(diagnostic.Voltages.PsP36VRb, format: Format, minValue: 31.4, maxValue: 39.6);
            GeneratorCurrentP28.SetMeasuredValue(diagnostic.Voltages.PsP28CurRb, format: Format, minValue: 0.35, maxValue: 3.5);
            DcBoardP550.SetMeasuredValue(diagnostic.Voltages.PsP550VRb, format: Format, minValue: 525, maxValue: 565);
            DcBoardN550.SetMeasuredValue(diagnostic.Voltages.PsN550VRb, format: Format, minValue: -565, maxValue: -525);
            
            // температурные датчики
            IonSourceTemperature.SetMeasuredValue(diagnostic.Temperatures.SrcTemp, Format, 2);
            TransferLineTemperature.SetMeasuredValue(diagnostic.Temperatures.LinTemp, Format, 2);
            // These board and pump temperatures are each passed 0 and an upper figure after the
            // format. The source and transfer-line rows above pass a single 2.
            RfGeneratorTemperature.SetMeasuredValue(diagnostic.Temperatures.GenTemp, Format, 0, 55);
            RfDetectorTemperature.SetMeasuredValue(diagnostic.Temperatures.DetTemp, Format, 0, 65);
            MainBoardTemperature.SetMeasuredValue(diagnostic.Temperatures.McbTemp, Format, 0, 50);
            VacuumBoardTemperature.SetMeasuredValue(diagnostic.Temperatures.VcbTemp, Format, 0, 45);
            TmpControllerTemperature.SetMeasuredValue(diagnostic.Tmp.ControllerTemperature, Format, 0, 55);
            TmpEngineTemperature.SetMeasuredValue(diagnostic.Tmp.MotorTemperature, Format, 0, 65);

            // генератор
            IsGeneratorOn.SetTargetValueAsMeasured(diagnostic.DigitalInOuts.HasFlag(DigitalState.RfPwrEn));
            // RodXchg set maps to Negative. This matches the RodInv configuration bit that the
            // change handler sets for Negative.
            RodsPolarity.SetTargetValueAsMeasured(diagnostic.DigitalInOuts.HasFlag(DigitalState.RodXchg) ? Polarity.Negative : Polarity.Positive);
            // Here the set flag is displayed as Off.
            IsGeneratorFeedback.MeasuredValue = diagnostic.DigitalInOuts.HasFlag(DigitalState.OpenLoop) ? Resources.Msg_Off : Resources.Msg_On;
            // The fault bit is inverted, so a reading is marked OK when no fault is present. The
            // text shows Yes when overloaded.
            IsGeneratorOverload.MeasuredValue = !(IsGeneratorOverload.IsMeasuredValueOk = !diagnostic.DigitalInOuts.HasFlag(DigitalState.SwrFail)).Value ? Resources.Msg_Yes : Resources.Msd_No;
            
            // The flow is converted using the currently chosen reagent, so changing the reagent
            // reinterprets the same voltage.
            GasReagentFlow.SetMeasuredValue(GasReagentType.TargetValue.Voltage2GasFlow(diagnostic.Voltages.CiFlowFb), Format);

            // CiGas1 is tested first, so if both reagent valves are open the row shows channel A.
            if (diagnostic.Vacuum.Valves.HasFlag(VacuumValves.CiGas1))
                GasReagentChannel.SetTargetValueAsMeasured(LetterAb.A);
            else if (diagnostic.Vacuum.Valves.HasFlag(VacuumValves.CiGas2))
                GasReagentChannel.SetTargetValueAsMeasured(LetterAb.B);
            else
                GasReagentChannel.SetTargetValueAsMeasured(LetterAb.None);

            // Channel B is tested before A, so if both flags are set, B is reported.
            if (diagnostic.Vacuum.Valves.HasFlag(VacuumValves.CalGas2))
                CalibrationGas.SetTargetValueAsMeasured(Communication.Scanning.CalibrationGas.HighFlow);
            else if (diagnostic.Vacuum.Valves.HasFlag(VacuumValves.CalGas1))
                CalibrationGas.SetTargetValueAsMeasured(Communication.Scanning.CalibrationGas.LowFlow);
            else
                CalibrationGas.SetTargetValueAsMeasured(Communication.Scanning.CalibrationGas.None);
            
            // Read back as measured-style targets, so the switches follow the hardware without
            // writing to it.
            IsCathodeOn.SetTargetValueAsMeasured(diagnostic.DigitalInOuts.HasFlag(DigitalState.FilOn));
            IsDynodeOn.SetTargetValueAsMeasured(diagnostic.DigitalInOuts.HasFlag(DigitalState.DynOn));
            IsMultiplierOn.SetTargetValueAsMeasured(diagnostic.DigitalInOuts.HasFlag(DigitalState.MultEn));
        }

        /// <summary>
        /// Dispatches by comparing the sender with the current device's objects. Events from a
        /// device that is no longer assigned fall through every branch.
        /// </summary>
        private void OnMsdPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Read once into a local, so the checks and the lambda below all use the same device
            // even if Msd changes during the call.
            var msd = Msd;
            if (msd == null)
                return;

            // The handler runs through the culture wrapper so that converters and number formats
            // use one culture.
            _cultureWrapper.Invoke(() =>
                {
                    if (sender == msd.Status)
                    {
                        // The enum is turned into text with its TypeDescriptor converter inside
                        // the culture wrapper. Alerts and Alarms use the same approach below.
                        StageType.MeasuredValue = TypeDescriptor.GetConverter(msd.Status.Stage.GetType()).ConvertToString(msd.Status.Stage);
                        StageType.IsMeasuredValueOk = msd.Status.Stage != Stage.Unknown && 
                                                      msd.Status.Stage != Stage.ShuttingDown;
                        // Formatted from the hours, minutes and seconds parts of the duration, so
                        // 1 h 2 min 3 s shows as "01:02:03".
                        StageDuration.MeasuredValue = msd.Status.Duration.ToString("hh\\:mm\\:ss");
                        StageDuration.IsMeasuredValueOk = msd.Status.IsHealthy;

                        // A lost-connection dialog is shown only when the link dies and the device
                        // is not in safe mode, or if it has not identified itself.
                        if (e.PropertyName == "IsAlive" && !msd.Status.IsAlive)
                        {
                            var info = msd.Connection.Identify;
                            // The dialog is skipped only when identify data exists and carries
                            // WaitingForRom.
                            if (info == null || !info.Flags.HasFlag(IdentifyFlags.WaitingForRom))
                                Wpf.ShowMessageBox(Resources.Msg_ConnectionLost, MessageBoxImage.Error, MessageBoxButton.OK);
                            return;
                        }
                        return;
                    }
                    // Only Name and Version are copied from the pump here. Its RotationPercent is
                    // read inside OnMsdDiagnostic.
                    if (sender == msd.TurboMolecularPump)
                    {
                        TmpModel.MeasuredValue = msd.TurboMolecularPump.Name;
                        TmpFirmware.MeasuredValue = msd.TurboMolecularPump.Version;
                        return;
                    }

                    if (sender == msd)
                        switch (e.PropertyName)
                        {
                            // Uses nameof(Msd.Diagnostic), where the other cases use the msd
                            // local. Both give the same property name string.
                            case nameof(Msd.Diagnostic):
                                OnMsdDiagnostic(msd.Diagnostic);
                                // While the multiplier overheating alert stands, any queued work is
                                // cancelled and the running method is stopped on every diagnostic
                                // update.
                                if (msd.Alerts.HasFlag(Communication.Alerts.MultiplierOverheating))
                                {
                                    Globals.QueueExecutor.Cancel();
                                    msd.StopMethod(false);
                                }
                                return;
                            case nameof(msd.Alerts):
                                Alerts.MeasuredValue = TypeDescriptor.GetConverter(msd.Alerts.GetType()).ConvertToString(msd.Alerts);
                                // A row counts as OK only when no alert bit is set; the Alarms
                                // case below applies the same rule with AlarmsState.None.
                                Alerts.IsMeasuredValueOk = msd.Alerts == Communication.Alerts.None;
                                return;
                            case nameof(msd.Alarms):
                                Alarms.MeasuredValue = TypeDescriptor.GetConverter(msd.Alarms.GetType()).ConvertToString(msd.Alarms);
                                Alarms.IsMeasuredValueOk = msd.Alarms == AlarmsState.None;
                                return;
                            // These assignments are ordinary target writes, so while the device is
                            // idle they pass through the change handler and are published.
                            case nameof(msd.AppConfig):
                                {
                                    var config = msd.AppConfig;
                                    if (config == null)
                                        return;
                                    SpikeFilter.TargetValue = config.Spike3DFilterOp;
                                    SmoothFilter.TargetValue =  config.SmoothFilterHalfWidth;
                                    IsMultiplierControl.TargetValue = config.IsMultiplierControl;
                                    IsDynodeControl.TargetValue = config.IsDynodeControl;
                                    // This is subscribed again each time AppConfig changes. If the
                                    // same config object is reassigned, the save handler is added
                                    // more than once.
                                    config.OnSave += () =>
                                        {
                                            config.Spike3DFilterOp = SpikeFilter.TargetValue;
                                            config.SmoothFilterHalfWidth = SmoothFilter.TargetValue;
                                            config.IsMultiplierControl = IsMultiplierControl.TargetValue;
                                            config.IsDynodeControl = IsDynodeControl.TargetValue;
                                        };
                                    return;
                                }
                        }
                }
            );
        }

        #region OnPropertyItemTargetValueChanged

        /// <summary>
        /// Called for every item's PropertyChanged after Msd is assigned. It maps one edited target
        /// to its device action by comparing the sender against each field in turn.
        /// </summary>
        internal void OnPropertyItemTargetValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only TargetValue edits are forwarded, and only while the device is connected and can
            // receive. Other property notifications and edits made while busy never reach the
            // instrument.
            if (!IsMsdIdle || e.PropertyName != "TargetValue")
                return;

            // A sender that is not a PropertyItem skips the measured check and the publish, but
            // still reaches the reference comparisons below and the visibility refresh.
            var item = sender as PropertyItem;
            if (item != null)
            {
                // Values written from device readings (SetTargetValueAsMeasured) must not be sent
                // back to the instrument. Returning here also stops the visibility refresh for
                // those updates.
                if (item.IsTargetValueChangedAsMeasured())
                    return;

                // Each forwarded user edit is published before any device write, so subscribers
                // see it even when no branch below matches.
                MessageAggregator.Publish(item);
            }

            #region Ion Source
            // Each lens target is written to its DAC as soon as it changes, without any
            // configuration copy.
            if (sender == ElectronsEnergy)
                Msd.Connection.SetDac(DacChannel.ElEnergy, ElectronsEnergy.TargetValue);
            if (sender == ElectronLensVoltage)
                Msd.Connection.SetDac(DacChannel.ElecLens, ElectronLensVoltage.TargetValue);
            if (sender == Lens1Voltage)
                Msd.Connection.SetDac(DacChannel.Lens1, Lens1Voltage.TargetValue);
            if (sender == Lens2Voltage)
                Msd.Connection.SetDac(DacChannel.Lens2Gate, Lens2Voltage.TargetValue);
            if (sender == Lens3Voltage)
                Msd.Connection.SetDac(DacChannel.Lens3, Lens3Voltage.TargetValue);
            // For example, lens 1 at 40 becomes -40. On HardVersion 1 an electron lens target of
            // 50 flips to -50 and is clamped to 1; flipping again gives -1, clamped to 1, so 50 is
            // not restored.
            if (sender == IonizationPolarity)
            {
                ElectronLensVoltage.TargetValue *= -1;
                Lens1Voltage.TargetValue *= -1;
                Lens2Voltage.TargetValue *= -1;
                // Flipping ion polarity negates every polarity-dependent voltage. Each assignment
                // raises its own TargetValue change and so re-enters this handler, which is how
                // the new lens values reach the DAC. Two flips restore the original values, except
                // where the clamp in a setter has changed one.
                Lens3Voltage.TargetValue *= -1;
                PrefilterOffset.TargetValue *= -1;
                IonOffsetMin.TargetValue *= -1;
                IonOffsetMax.TargetValue *= -1;
            }
            if (sender == CathodeNumber && !Globals.QueueExecutor.IsScanning)
            {
                // The device's current configuration is copied, one field is changed and the whole
                // block is sent back, so every other setting is resent as it was. The other
                // configuration branches follow this pattern.
                var conf = new ConfigurationWritable().CopyFrom(Msd.Connection.Configuration);
                conf.Params = conf.Params.Set(ConfigurationParams.Fil2, CathodeNumber.TargetValue == Number12.Two);
                Msd.Connection.SendConfiguration(conf);
            }
            #endregion

            #region Detector
            if (sender == MultiplierVoltage)
            {
                // Voltage and gain are linked in log space. The new voltage is inverted through
                // the detector coefficients, with the current gain passed as a starting value. A
                // NaN result leaves the gain unchanged.
                var gain = Math.Exp(Tune.GetDetectorCoeffs().CalcInvValue(Math.Log(MultiplierVoltage.TargetValue), Math.Log(DetectorGain.TargetValue)));
                // Rounded to whole gain units before being stored. The gain's converter then
                // clamps it to 1E4..5E6.
                if (!double.IsNaN(gain))
                    DetectorGain.TargetValue = Math.Round(gain);
            }
            // Unlike most configuration edits, this one writes the DAC immediately and then
            // persists the value in the configuration block.
            if (sender == BenderVoltage)
            {
                Msd.Connection.SetDac(DacChannel.Bender, BenderVoltage.TargetValue);
                var config = new ConfigurationWritable().CopyFrom(Msd.Connection.Configuration);
                config.Bender = BenderVoltage.TargetValue;
                Msd.Connection.SendConfiguration(config);
            }
            #endregion

            #region Common
            // On newer electronics the edit is only published; no DcRfRatio is sent.
            if (sender == DcRfGain && IsElectronicsOld)
            {
                var config = new ConfigurationWritable().CopyFrom(Msd.Connection.Configuration);
                config.DcRfRatio = DcRfGain.TargetValue;
                Msd.Connection.SendConfiguration(config);
            }
            #endregion
            
            #region Vacuum Board
            // The gauge switch has no digital output of its own; it is carried by the IonGauge
            // configuration parameter.
            if (sender == IsDeepVacuumGaugeOn)
            {
                var config = new ConfigurationWritable().CopyFrom(Msd.Connection.Configuration);
                config.Params = config.Params.Set(ConfigurationParams.IonGauge, IsDeepVacuumGaugeOn.TargetValue);
                Msd.Connection.SendConfiguration(config);
            }
            #endregion

            #region Temperatures
            // Each temperature edit sends a fresh Method carrying only that temperature and starts
            // a scan through SendMethodAndScan.
            if (sender == IonSourceTemperature)
                Msd.SendMethodAndScan(new Method { IonSourceTemperature = IonSourceTemperature.TargetValue });
            if (sender == TransferLineTemperature)
                Msd.SendMethodAndScan(new Method { TransitionLineTemperature = TransferLineTemperature.TargetValue });
            #endregion

            #region Generator
            // The on branch passes the flag first and the off branch passes it second, so argument
            // position selects setting or clearing the bit. The cathode, dynode and multiplier
            // switches follow the same pattern.
            if (sender == IsGeneratorOn)
            {
                if (IsGeneratorOn.TargetValue)
                    Msd.Connection.SetDigital(DigitalState.RfPwrEn, DigitalState.None);
                else
                    Msd.Connection.SetDigital(DigitalState.None, DigitalState.RfPwrEn);
            }
            // Stored in the configuration block. The queue progress handler later refreshes this
            // row from the device's configuration.
            if (sender == GeneratorFrequency)
            {
                var config = new ConfigurationWritable().CopyFrom(Msd.Connection.Configuration);
                config.Frequency = GeneratorFrequency.TargetValue;
                Msd.Connection.SendConfiguration(config);
            }
            // Negative sets the RodInv bit, and Positive clears it.
            if (sender == RodsPolarity)
            {
                var config = new ConfigurationWritable().CopyFrom(Msd.Connection.Configuration);
                config.Params = config.Params.Set(ConfigurationParams.RodInv, RodsPolarity.TargetValue == Polarity.Negative);
                Msd.Connection.SendConfiguration(config);
            }
            #endregion

            #region Gas
            // When the reagent changes, reassigning the flow to itself runs the flow converter
            // again with the new reagent's limits. For example, a flow of 4 under Isobutane
            // becomes 3 under Methane, and the DAC then gets the Methane voltage for 3.
            if ((sender == GasReagentType) || (sender == GasReagentFlow))
            {
                if (sender == GasReagentType)
                    GasReagentFlow.TargetValue = GasReagentFlow.TargetValue;

                Msd.Connection.SetDac(DacChannel.CiFlow, GasReagentType.TargetValue.GasFlow2Voltage(GasReagentFlow.TargetValue));
            }
            if (sender == GasReagentChannel)
            {
                // Changing the channel resets the reagent to None. Through the GasReagentType
                // branch above, that sets the flow to 0 and sends the zero-flow voltage before the
                // valves move.
                GasReagentType.TargetValue = GasReagent.None;
                // Without a diagnostic snapshot the current valve state is unknown, so the reagent
                // is reset but no valve command is sent.
                if (Msd.Diagnostic != null)
                {
                    // Both reagent bits are dropped and the other valve bits are kept. Choosing B
                    // then adds CiGas2; choosing None adds nothing, so all reagent valves close.
                    var offValves = Msd.Diagnostic.Vacuum.Valves.Set(VacuumValves.CiGas1 | VacuumValves.CiGas2, false);
                    var newValves = offValves;
                    switch (GasReagentChannel.TargetValue)
                    {
                        case LetterAb.A:
                            newValves |= VacuumValves.CiGas1;
                            break;
                        case LetterAb.B:
                            newValves |= VacuumValves.CiGas2;
                            break;
                    }

                    // The valve state read here is the last diagnostic, not a fresh query.
                    var diag = Msd.Diagnostic;
                    // The delayed sequence is used only for a direct A to B or B to A change.
                    // Opening a channel from none, or closing all channels, goes straight to
                    // OpenValves.
                    if (diag.Vacuum.Valves.HasFlag(VacuumValves.CiGas1) && newValves.HasFlag(VacuumValves.CiGas2) ||
                        diag.Vacuum.Valves.HasFlag(VacuumValves.CiGas2) && newValves.HasFlag(VacuumValves.CiGas1))
                    {
                        Task.Factory.StartNew(() =>
                            {
                                // Moving from one reagent channel straight to the other first
                                // closes both, waits 40 seconds, then opens the new one. This runs
                                // on a worker task so the UI thread is not blocked. The sleep is
                                // fixed, and nothing cancels it if the device is disconnected in
                                // the meantime.
                                Msd.Connection.OpenValves(offValves);
                                System.Threading.Thread.Sleep(40 * 1000);
                                Msd.Connection.OpenValves(newValves);
                            });
                    }
                    else
                        Msd.Connection.OpenValves(newValves);
                }
            }
            // Sends the new calibration gas choice with the arguments null and 5000.
            if (sender == CalibrationGas)
                Msd.SetCalibrationGas(CalibrationGas.TargetValue, null, 5000);
            #endregion

            #region Status
            if (sender == IsCathodeOn)
            {
                if (IsCathodeOn.TargetValue)
                    Msd.Connection.SetDigital(DigitalState.FilOn, DigitalState.None);
                else
                    Msd.Connection.SetDigital(DigitalState.None, DigitalState.FilOn);
            }
            if (sender == IsDynodeOn)
            {
                if (IsDynodeOn.TargetValue)
                    Msd.Connection.SetDigital(DigitalState.DynOn, DigitalState.None);
                else
                    Msd.Connection.SetDigital(DigitalState.None, DigitalState.DynOn);
            }
            if (sender == IsMultiplierOn)
            {
                if (IsMultiplierOn.TargetValue)
                    Msd.Connection.SetDigital(DigitalState.MultEn, DigitalState.None);
                else
                    Msd.Connection.SetDigital(DigitalState.None, DigitalState.MultEn);
            }
            #endregion

            #region Configuration
            // Both flash settings are rebuilt from their current targets. Multiplier3000V is the
            // only flag set in this block.
            if (sender == IonSourceType || sender == IsMultiplier3000V)
            {
                var configuration = new FlashConfiguration(
                    IonSourceType.TargetValue,
                    FlashFlags.None.Set(FlashFlags.Multiplier3000V, IsMultiplier3000V.TargetValue));

                // A fresh counter query is passed as a delegate so the flash write can read
                // current counters itself.
                Msd.Flash.SetConfiguration(configuration, Msd.Connection.QueryCounters);
            }
            #endregion

            // Runs after every forwarded edit, because the gas row predicates depend on the
            // reagent channel and type targets.
            UpdateVisibility();
        }

        #endregion

        /// <summary>
        /// Handles three cases. Step below 0 while starting writes the edits into the queue's tune.
        /// Any step of 0 or more that is not starting reads the tune back. Step 0 while starting
        /// shows the stored noise.
        /// </summary>
        void ISubscriber<QueueProgress>.HandleMessage(QueueProgress progress, object topic)
        {
            // A negative step marks the whole run. Before it starts, the current edits are written
            // into the tune; after it ends, nothing is done.
            if (progress.Step < 0)
            {
                if (progress.Phase == QueueItemPhase.Starting)
                    this.WriteToTune(progress.State.Tune);
                return;
            }

            // After each step, the tune results are pulled back and the generator frequency is
            // refreshed from the device without being sent again.
            if (progress.Phase != QueueItemPhase.Starting)
            {
                // The tune is read back from the queue state, and the frequency comes from the
                // queue state's device rather than from this object's Msd.
                this.ReadFromTune(progress.State.Tune);
                GeneratorFrequency.SetTargetValueAsMeasured(progress.State.Msd.Connection.Configuration.Frequency);
                return;
            }

            // Only starting steps of 0 or more reach this line, and of those only step 0 updates
            // the noise. Step 2 while starting, for example, does nothing.
            if (progress.Step == 0 && progress.Phase == QueueItemPhase.Starting)
                AdcNoise.MeasuredValue = progress.State.Noise;
        }

        /// <summary>
        /// The message content is not used. Any change of features just re-evaluates the visibility
        /// of every item.
        /// </summary>
        void ISubscriber<Features>.HandleMessage(Features features, object topic)
        {
            UpdateVisibility();
        }

        /// <summary>
        /// The counters instance is captured by the closure, so each row's command resets only the
        /// field marked with MaxValue in its own instance and then re-reads all counters.
        /// </summary>
        private PropertyCommand CreateResetCommand(VacuumCounters counters)
        {
            return new PropertyCommand(Resources.Cmd_Reset, _ =>
                {
                    Msd.Connection.ResetCounters(counters);
                    QueryCounters();
                },
                _ => IsMsdIdle);
        }

        /// <summary>
        /// Used for the six flash counter rows. The device counters are queried again at the moment
        /// the command runs, not when the command is built.
        /// </summary>
        private PropertyCommand CreateResetCommand(FlashCounters counters)
        {
            return new PropertyCommand(Resources.Cmd_Reset, _ =>
                {
                    // Flash counters are reset relative to freshly queried device counters.
                    // Afterwards the display is refreshed.
                    Msd.Flash.ResetCounters(counters, Msd.Connection.QueryCounters());
                    QueryCounters();
                },
                            _ => IsMsdIdle);
        }

        /// <summary>
        /// Initialized with the other field initializers before the constructor body, so it is
        /// ready before any device event can reach OnMsdPropertyChanged.
        /// </summary>
        private readonly CultureWrapper _cultureWrapper = new CultureWrapper();
    }
}
