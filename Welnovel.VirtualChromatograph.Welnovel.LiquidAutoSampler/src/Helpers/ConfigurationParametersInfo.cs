/*
 * Holds a fixed table of device configuration parameters. Each entry has a name, an allowed
 * minimum and maximum, and a regular expression for the value's text form.
 */
namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Параметры конфигураций
    /// </summary>
    public class ConfigurationParametersInfo
    {
        /// <summary>
        /// Most bounds are float literals, but both delay entries use int literals, so Min and Max
        /// box as Int32 there and as Single elsewhere; code that unboxes them must handle both. The
        /// \d{1,2} patterns take up to two leading digits, an optional dot or comma and at most one
        /// more digit, such as 12,5. The overflow pattern allows one leading digit, and the delay
        /// patterns allow a single digit only.
        /// </summary>
        public ParameterInfoStruct[] configurationParametersInfoList =
        {            
            new ParameterInfoStruct("DeviceSyringeScaleLength", 0f,60f, "^\\d{1,2}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceThinNeedleTapInletDepth",0f,15f,"^\\d{1,2}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceThickNeedleWashingPortInletDepth", 0f, 10f, "^\\d{1,2}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceThinNeedleWashingPortInletDepth", 0f, 40f, "^\\d{1,2}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceThickNeedleSampleVialInletDepth", 0f, 20f, "^\\d{1,2}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceThinNeedleSampleVialInletDepth",0f,30f,"^\\d{1,2}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceThickNeedleSolventVialInletDepth",0f,10f,"^\\d{1,2}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceThinNeedleSolventVialInletDepth",0f,45f,"^\\d{1,2}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceEmptyVolume",0f,10f,"^\\d{1,2}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceOverflowCoefficient",0f,1f,"^\\d{1}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceInjectionDelay",1,5, "^\\d{1}$"),
            new ParameterInfoStruct("DeviceAirSegment",0f,10f, "^\\d{1,2}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceAdditionalVolume",0f,10f, "^\\d{1,2}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DeviceSelectionDelay",1,5, "^\\d{1}$"),        
        };
    }
}
