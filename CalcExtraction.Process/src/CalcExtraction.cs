/*
 * Sets the sample's dilution factor from the sample and extract volumes and the chosen
 * concentration units, as a run-once processing plugin. Init first registers the two volumes on
 * the data and the two unit choices on the settings, then shows the Sample.Dilution passport
 * field. Run later reads those same keys back and writes the result. A small enum converter gives
 * the unit enums localized display text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic3.SourceProcess;
using static Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Chromatogram.Model;

namespace CalcExtraction
{
    internal class ResourceEnumConverter : EnumConverter {
        public override object ConvertTo(ITypeDescriptorContext context,System.Globalization.CultureInfo culture,
                                         object value,Type destinationType) {
            string str=string.Empty;
            if(value is Enum && destinationType==typeof(string)) {
                // The resource key joins the enum type name and member, for example
                // UnitsAnalysis_Mg. A missing or empty entry falls through to the base converter's
                // text.
                str=global::CalcExtraction.Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}",value.GetType().Name,value),culture);
            }
            if(!string.IsNullOrEmpty(str)) {
                return str;
            }
            return base.ConvertTo(context,culture,value,destinationType);
        }

        public ResourceEnumConverter(Type type) : base(type) {
            
        }
    }

    [PluginExport("Rennodex.Chromatogram.CalcExtraction.Id")]
    public class CalcExtraction:BaseProcess,IPluginInitSettings {
        [TypeConverter(typeof(ResourceEnumConverter))]
        public enum UnitsAnalysis { Mg,Ug };

        [TypeConverter(typeof(ResourceEnumConverter))]
        public enum UnitsCalibration { Mg,Ug };

        public CalcExtraction() : base(Properties.Resources.ProcessName) {
            Order=-150;
            Use=PluginUse.RunOnce;
            Icon=Properties.Resources.Plugin_Icon;
            Group=Properties.Resources.ProcessGroup; //группа в которой элемент будет отображаться в программе
        }

        protected override void Run(PluginData data,Extras settings,ILog log,Action checkChancel) {
            // Mg maps to 1000 and Ug to 1, so the two factors cancel when both unit choices match.
            double dAnalys=((UnitsAnalysis)GetValue(settings,"dAnalysis",UnitsAnalysis.Mg)==UnitsAnalysis.Mg) ? 1000.0 : 1.0;
            double dCalib=((UnitsCalibration)GetValue(settings,"dCalibration",UnitsCalibration.Mg)==UnitsCalibration.Mg) ? 1000.0 : 1.0;

            // With the defaults, 1000 × (1/1000) × 1000/1000 gives 1. With Ug for analysis and Mg
            // for calibration the result is 1000.
            data.Package.Chromatogram.Sample.Dilution=1000.0*(GetValue(data,"ExtractVolume",1.0)/GetValue(data,"SampleVolume",1000.0))*
                                                      dCalib/dAnalys;
        }

        public void InitSettings(PluginData data,Extras settings) {
            SetDescription(settings,Properties.Resources.Description);
            // These keys and defaults match the ones Run reads, so Run falls back to the same
            // values when a key is absent.
            AddValue(data,"SampleVolume",Properties.Resources.SampleVolume,1000.0);
            AddValue(data,"ExtractVolume",Properties.Resources.ExtractVolume,1.0);
            AddValue(settings,"dAnalysis",Properties.Resources.ConcentrationUnits,UnitsAnalysis.Mg);
            AddValue(settings,"dCalibration",Properties.Resources.ConcentrationUnitsForCalibration,UnitsCalibration.Mg);
        }

        public override void Init(PluginData data,Extras settings) {
            InitSettings(data,settings);
            // Only the first field with this path is shown, and nothing changes if there is none.
            var sampleDilutionField=ProjectSettings.PassportFields.Fields.FirstOrDefault(f =>f.FullPath=="Sample.Dilution");
            if(sampleDilutionField!=null) {
                sampleDilutionField.IsVisible=true;
            }
        }
    }
}
