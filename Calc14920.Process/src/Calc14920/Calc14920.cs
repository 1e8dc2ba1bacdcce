/*
 * Corrects a nitrogen peak for the oxygen signal it contains, as a chromatogram processing plugin.
 * Run reads the settings registered by InitSettings and collects permanent peaks from integrable
 * channels. It finds the oxygen and nitrogen peaks through synonym lists (GetListCol, which uses
 * GetSynonymsCol). It then subtracts the A/B factor times oxygen from nitrogen, either on areas
 * followed by recalculation or directly on concentrations, zeroes oxygen and normalizes. The
 * setting keys used in InitSettings and Run must stay identical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Quantitation.Process;

namespace Calc14920
{
    /// <summary>
    /// Looks up a resource string keyed "EnumTypeName_Value". For example, CorrectionAir.Conc looks
    /// up "CorrectionAir_Conc". If the lookup is missing or empty, or the target type is not
    /// string, it falls back to the standard enum conversion.
    /// </summary>
    internal class ResourceEnumConverter : EnumConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            var result = string.Empty;
            if (value is Enum && destinationType == typeof(string))
                result = Calc14920_v31.Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);

            return string.IsNullOrEmpty(result)
                ? base.ConvertTo(context, culture, value, destinationType)
                : result;
        }

        public ResourceEnumConverter(Type type) : base(type) { ; }
    }

    [PluginExport("Rennodex.Chromatogram.Calc14920.Id")]
    public class Calc14920 : BaseProcess, IPluginInfo, IPluginMetadata, IPluginInitSettings
    {
        /// <summary>
        /// Area subtracts oxygen area from nitrogen area and recalculates; Conc subtracts directly
        /// on calculated concentrations.
        /// </summary>
        [TypeConverter(typeof(ResourceEnumConverter))]
        public enum CorrectionAir { Area, Conc }

        /// <summary>
        /// These keys are shared by InitSettings, which registers them, and Run, which reads them.
        /// </summary>
        const string KeyNitrogen = "SynonymNitrogen";
        const string KeyOxygen = "SynonymOxygen";
        /// <summary>
        /// The nitrogen defaults also include combined names such as "O2+N2" and "air", so a
        /// combined air peak counts as nitrogen.
        /// </summary>
        const string DefNitrogen = "азот;nitrogen;N2;O2+N2;O2 + N2;воздух;air";
        const string DefOxygen = "кислород;oxygen;O2";

        PluginUse IPluginInfo.Use
        {
            get { return PluginUse.Processing; }
        }

		// Настройка конструктора
		public Calc14920()
            : base(Calc14920_v31.Properties.Resources.ProcessName)
		{
            Order = -1000;

            Icon = Calc14920_v31.Properties.Resources.Plugin_Icon;

            Group = Calc14920_v31.Properties.Resources.ProcessGroup;
		}

         // Метод выполнения
		protected override void Run(
            PluginData data,
			Extras settings,
			ILog log,
            Action checkChancel
		)
		{
            var calculation = data.Package.Chromatogram.ProcessQuantitation;
            var calibration = data.Package.Chromatogram.ProcessCalibration.Type;
            var isColO2N2 = GetValue<bool>(settings, "ColumnDivideO2N2", true);

            // corrAir is true only in Area mode.
            var corrAir = GetValue<CorrectionAir>(settings, "CorrectionAir", CorrectionAir.Area) == CorrectionAir.Area;
            var factorAB = GetValue<string>(settings, "FactorAB", "3/1");
            var factorABvalue = Utils.ToDouble(factorAB);
            // The run stops here, before any peak is modified, when the factor text does not yield
            // a number.
            if (double.IsNaN(factorABvalue))
            {
                log.Error(string.Format(Calc14920_v31.Properties.Resources.ErrorFactorAB, factorAB));
                return;
            }
            // Only these permanent peaks on integrable channels are searched and later passed to
            // Normalize.
            var peaks = data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable).SelectMany(channel => channel.Peaks.Where(p => p.IsPermanent)).ToArray();
            
            var nameO2 = GetValue<string>(settings, KeyOxygen, DefOxygen).ToSynonym();
            var nameN2 = GetValue<string>(settings, KeyNitrogen, DefNitrogen).ToSynonym();

            var listO2 = GetListCol(nameO2, peaks.ToList());
            var listN2 = GetListCol(nameN2, peaks.ToList());

            // Both gases are required, and the run stops with an error when either list is empty.
            if (listN2.Count == 0 || listO2.Count == 0)
            {
                log.Error(Calc14920_v31.Properties.Resources.ErrorO2OrN2NotFound);
                return;
            }
            // The first entry wins, and the lists follow synonym order, so the earliest synonym in
            // the setting that matches a peak takes priority.
            var peakO2 = listO2.FirstOrDefault();
            var peakN2 = listN2.FirstOrDefault();

            if (isColO2N2)
            {
                if (corrAir) // по площади
                {
                    var peakO2Area = peakO2.Calculation.Area;
                    var peakN2Area = peakN2.Calculation.Area;
                    // For example, N2 area 1000, O2 area 200 and factor 3 give 400. A negative
                    // result leaves both areas untouched.
                    var corrArea = peakN2.Calculation.Area - factorABvalue * peakO2Area;
                    if (corrArea >= 0)
                    {
                        // Once oxygen area is zeroed and nitrogen is reduced, Run1 recomputes
                        // concentrations from the new areas.
                        peakO2.Calculation.Area = 0;
                        peakN2.Calculation.Area = corrArea;
                        Calculation.Run1(data.Package.Chromatogram, calculation, calibration, log, () => { });
                        // если меньше 0 - ВОССТАНОВИТЬ пики и ГОТОВО
                        if (peakN2.Calculation.Concentration.Value < 0)
                        {
                            // A negative nitrogen concentration after recalculation undoes the
                            // correction, and the areas are restored and recalculated.
                            peakO2.Calculation.Area = peakO2Area;
                            peakN2.Calculation.Area = peakN2Area;
                            Calculation.Run1(data.Package.Chromatogram, calculation, calibration, log, () => { });
                        }
                    }
                }
                else //по концентрации
                {
                    // No recalculation follows in this mode, so only the two concentration values
                    // change.
                    var peakO2Conc = peakO2.Calculation.Concentration.Value;
                    var corrAreaConc = peakN2.Calculation.Concentration.Value - factorABvalue * peakO2Conc;
                    if (corrAreaConc >= 0)
                    {
                        peakO2.Calculation.Concentration.Value = 0;
                        peakN2.Calculation.Concentration.Value = corrAreaConc;
                    }
                }
            }
            else
            {
                // Without a separate O2/N2 column, the oxygen value comes from the peak's own
                // Concentration rather than its Calculation result. Nitrogen still uses its
                // Calculation value.
                var peakO2ConcNorm = peakO2.Concentration.Value;
                var corrAreaConc = peakN2.Calculation.Concentration.Value - factorABvalue * peakO2ConcNorm;
                if (corrAreaConc >= 0)
                {
                    peakO2.Calculation.Concentration.Value = 0;
                    peakN2.Calculation.Concentration.Value = corrAreaConc;
                }
            }
            // Normalization runs on every path that reaches here, including when the correction
            // was skipped because its result was negative.
            Calculation.Normalize(peaks, calculation, calibration, log);
       }

        public void InitSettings(PluginData data, Extras settings)
        {
            SetDescription(settings, Calc14920_v31.Properties.Resources.Description);

            // These defaults must match those passed to GetValue in Run.
            this.AddValue(settings, "ColumnDivideO2N2", Calc14920_v31.Properties.Resources.ColumnDivide_O2_N2, true);
            this.AddValue(settings, "CorrectionAir", Calc14920_v31.Properties.Resources.CorrectionAir, CorrectionAir.Area);
            this.AddValue(settings, "FactorAB", "A/B", "3/1");
            this.AddValue(settings, KeyNitrogen, Calc14920_v31.Properties.Resources.Nitrogen, DefNitrogen);
            this.AddValue(settings, KeyOxygen, Calc14920_v31.Properties.Resources.Oxygen, DefOxygen);
        }

        public override void Init(PluginData data, Extras settings)
        {
            // Init only delegates to InitSettings.
            InitSettings(data, settings);
        }

        /// <summary>
        /// Выделить синонимы по символам ";" и "," с удалением пробелов и знаков табуляции по краям.
        /// </summary>
        /// <param name="names">Имена ожидаемых носителей, разделенных символом ";"</param>
        /// <returns></returns>
        public List<string> GetSynonymsCol(string names)
        {
            var result = new List<string>();
            // Commas are treated as semicolons and each entry is trimmed, but empty entries are
            // kept. A trailing ";" therefore adds an empty synonym.
            var nameSynonyms = names.Replace(",", ";").Split(new char[] { ';' }).Select(n => n.Trim());
            foreach (var name in nameSynonyms)
                result.Add(name);
            return result;
        }

        /// <summary>
        /// Поиск пиков по списку синонимов
        /// </summary>
        /// <param name="names">Синонимы, разделенные символом ";"</param>
        /// <param name="peaks">Пики для поиска</param>
        /// <returns>список найденных пиков, по одному на каждый найденный синоним</returns>
        public List<Peak> GetListCol(string names, List<Peak> peaks)
        {
            var listPeakOut = new List<Peak>();
            var nameSynonyms = GetSynonymsCol(names);

            foreach (var name in nameSynonyms)
            {
                // Both sides go through ToSynonym before comparison. A peak matched by several
                // synonyms is added once for each of them.
                var peako = peaks.FirstOrDefault(n => n.Name.ToSynonym() == name.ToSynonym());
                if (peako != null) { listPeakOut.Add(peako); }
            }

            return listPeakOut;
        }
    }
}
