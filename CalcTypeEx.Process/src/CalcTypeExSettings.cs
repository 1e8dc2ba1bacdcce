/*
 * Wraps a plugin's stored settings to expose one calculation-type string, read and written under
 * the key "CalcType" through the base Get and Set helpers.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.BaseProcessSettings;

namespace CalcTypeEx
{
    public class CalcTypeExSettings : BaseSettings
    {
        public const string None = "None";

        public const string SimDisSeparatedGas = "SimDisSeparatedGas";
        public const string SimDisStabilizedLiquid = "SimDisStabilizedLiquid";
        public const string SimDisCrude = "SimDisCrude";
        public const string SimDisDHA = "SimDisDHA";
        public const string SimDisStandard = "SimDisStandard";
        public const string SimDisHeavyPart = "SimDisHeavyPart";


        /// <summary>
        /// Falls back to None when no value is stored; the value is not checked against the
        /// constants above, so any string can be set.
        /// </summary>
        public string CalcType { get { return Get<string>("CalcType", CalcTypeExSettings.None); } set { Set("CalcType", value); } }
    

        /// <summary>
        /// 初始化Settings类
        /// </summary>
        /// <param name="id">当前Plugin的Id</param>
        /// <param name="data">Plugin输入数据</param>
        /// <param name="settings">Settings数据</param>
        public CalcTypeExSettings(string id, PluginData data, Extras settings)
            : base(id, data, settings)
        {
        }
    }
}
