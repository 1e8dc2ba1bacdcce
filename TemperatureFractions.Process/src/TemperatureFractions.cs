/*
 * Splits a chromatogram into temperature fractions as a plugin process. Run reads the begin, end,
 * step and tail-channel values through TemperatureFractionsSettings and loads a reference package
 * from a .refx file or the embedded resource. It passes both to TemperatureFractionsProcessor.
 * Init labels three generic result columns as fraction time, temperature and source peak.
 */
using System;
using System.Linq;

using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.BaseProcessSettings;
using System.IO;
using Welnovel.Reference;
using Welnovel.TemperatureFractions.Processor;
using Extras = Welnovel.Chromatogram.Model.Extras;

namespace TemperatureFractions
{
    [PluginExport("Welnovel.Chromatogram.TemperatureFractions.Id")]
    public class TemperatureFractions : Welnovel.Analytic3.SourceProcess.BaseProcess
    {
        public static byte[] ResReference = Properties.Resources.Reference;

        public const string id = "Rennodex.Chromatogram.TemperatureFractions.Id";
        public TemperatureFractions()
            : base(Properties.Resources.ProcessName)
        {
            this.Order = -140;
            this.Use = PluginUse.ProcessPhysHem;
            this.Icon = Properties.Resources.Plugin_Icon;
            this.Group = Properties.Resources.ProcessGroup;
            this.Id = id;
        }

        /// <summary>
        /// A new settings object is built from data and settings on every call, so each run reads
        /// the current stored values. Unknown peaks are switched to area response before the
        /// processor runs.
        /// </summary>
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            var temperatureFractionsSettings = new TemperatureFractionsSettings(Id, data, settings);
            var ReferencePackage = GetReference(temperatureFractionsSettings);

            var processSettings = new TemperatureFractionsProcessorSettings()
                {
                    FirstFractionBegin = temperatureFractionsSettings.FirstFractionBegin,
                    FirstFractionEnd = temperatureFractionsSettings.FirstFractionEnd,
                    TemperatureStep = temperatureFractionsSettings.TemperatureStep,
                    Reference = ReferencePackage,
                    Tail = temperatureFractionsSettings.TailFractionChannel
                };

            data.Package.Chromatogram.ProcessQuantitation.Unknowns = DefaultResponse.Area;
            TemperatureFractionsProcessor.Run(data, processSettings);
        }

        /// <summary>
        /// The user's file is used only when its name contains .refx and the file exists. An empty
        /// RefName, which is the default, or a missing file falls back to the embedded reference
        /// resource.
        /// </summary>
        private ReferencePackage GetReference(TemperatureFractionsSettings settings)
        {
            if (settings.RefName.Contains(".refx") && File.Exists(settings.RefName))
            {
                return ReferencePackage.Deserialize(settings.RefName);
            }

            return ReferencePackage.Deserialize(Properties.Resources.Reference);
        }

        /// <summary>
        /// Gives the generic Doubles.Value0, Doubles.Value1 and Strings.Value1 columns readable
        /// headers and makes them visible. The data and settings arguments are not read here.
        /// </summary>
        public override void Init(PluginData data, Extras settings)
        {
            SetColumnName("Doubles.Value0", Properties.Resources.FractionTime);
            SetColumnVisible("Doubles.Value0", true);
            SetColumnName("Doubles.Value1", Properties.Resources.Temperature);
            SetColumnVisible("Doubles.Value1", true);
            SetColumnName("Strings.Value1", Properties.Resources.SourcePeak);
            SetColumnVisible("Strings.Value1", true);
        }

    }

    /// <summary>
    /// Typed view over the base settings store. Each property reads its key with a default and
    /// writes back through Set.
    /// </summary>
    public class TemperatureFractionsSettings : BaseSettings
    {

        public string RefName                       { get { return Get("RefName", string.Empty); } set { Set("RefName", value); } }
        public string TailFractionChannel           { get { return Get("TailFractionChannel", string.Empty); } set { Set("TailFractionChannel", value); } }

        /// <summary>
        /// If Begin is not below End, it is moved one step under End. With End 60 and step 10,
        /// setting 70 stores 50.
        /// </summary>
        public double FirstFractionBegin     { get { return Get("FirstFractionBegin", 45.0); } set { if (value >= FirstFractionEnd) { value = FirstFractionEnd - TemperatureStep; }; Set("FirstFractionBegin", value); } }
        /// <summary>
        /// Likewise, an End at or under Begin becomes Begin plus one step. With Begin 45 and step
        /// 10, setting 40 stores 55.
        /// </summary>
        public double FirstFractionEnd { get { return Get("FirstFractionEnd", 60.0); } set { if (value <= FirstFractionBegin) { value = FirstFractionBegin + TemperatureStep ; } ; Set("FirstFractionEnd", value); } }
        /// <summary>
        /// Step is clamped to the range 1 to 10, so 0.5 stores 1 and 25 stores 10.
        /// </summary>
        public double TemperatureStep       { get { return Get("TemperatureStep", 10.0); } set { if (value < 1) value = 1; if (value > 10) value = 10; Set("TemperatureStep", value); } }

        public TemperatureFractionsSettings(string id, PluginData data, Extras settings)
            : base(id, data, settings)
        {

        }

    }
}
