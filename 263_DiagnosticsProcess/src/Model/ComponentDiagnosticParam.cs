using System;
using System.Linq;
using Welnovel.Analytic.ModBus.ModBusParams.ComponentParam;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Diagnostics.Process.Model
{
    /// <summary>
    /// Check on the summed result of every peak named ComponentId across all channels of the
    /// chromatogram.
    /// </summary>
    public class ComponentDiagnosticParam : DiagnosticParam
    {
        #region Fields

        public static string ID = "ComponentDiagnosticParam";

        #endregion Fields

        #region Properties

        public override string Id
        {
            get { return ID; }
        }

        public override string Name
        {
            get { return "Компонент"; }
        }

        public const string ComponentIdPropertyName = "ComponentId";
        private string _componentId;

        public const string ValueCategoryPropertyName = "ValueCategory";
        private ComponentParamValueCategory _valueCategory;

        public string ComponentId
        {
            get { return _componentId; }
            set { SetProperty(ref _componentId, value, ComponentIdPropertyName); }
        }

        public ComponentParamValueCategory ValueCategory
        {
            get { return _valueCategory; }
            set { SetProperty(ref _valueCategory, value, ValueCategoryPropertyName); }
        }
        #endregion Properties

        #region Methods

        public override void Process(PluginData pluginData)
        {
            RemoveError();
            var result = GetValue(
                pluginData.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).Where(p => string.Equals(ComponentId, p.Name)).ToArray(), ValueCategory);

            // No matching peak yields NaN, which is treated as a pass rather than an error.
            if (double.IsNaN(result))
                return;

            // Bounds are inclusive: a result equal to Min or Max passes.
            if (result > Max || result < Min)
                SetError();
        }

        /// <summary>
        /// Sums the chosen value over all given peaks, so two peaks with the same name and areas 10
        /// and 15 give 25. Returns NaN for null or empty input.
        /// </summary>
        public static double GetValue(Peak[] peaks, ComponentParamValueCategory category)
        {
            if (peaks == null || peaks.Length == 0)
                return double.NaN;

            switch (category)
            {
                case ComponentParamValueCategory.Concentration:
                    // Concentration is read through .Value for every peak, so each matching peak
                    // needs a concentration set.
                    return peaks.Sum(p => p.Calculation.Concentration.Value);
                case ComponentParamValueCategory.Area:
                    return peaks.Sum(p => p.Calculation.Area);
                case ComponentParamValueCategory.Height:
                    return peaks.Sum(p => p.Calculation.Height);
                case ComponentParamValueCategory.Time:
                    return peaks.Sum(p => p.Calculation.Time);
                case ComponentParamValueCategory.UserPeakParam1:
                    // User parameters are indexed from zero: UserPeakParam1 reads Doubles[0] and
                    // UserPeakParam10 reads Doubles[9].
                    return peaks.Sum(p => p.Doubles[0]);
                case ComponentParamValueCategory.UserPeakParam2:
                    return peaks.Sum(p => p.Doubles[1]);
                case ComponentParamValueCategory.UserPeakParam3:
                    return peaks.Sum(p => p.Doubles[2]);
                case ComponentParamValueCategory.UserPeakParam4:
                    return peaks.Sum(p => p.Doubles[3]);
                case ComponentParamValueCategory.UserPeakParam5:
                    return peaks.Sum(p => p.Doubles[4]);
                case ComponentParamValueCategory.UserPeakParam6:
                    return peaks.Sum(p => p.Doubles[5]);
                case ComponentParamValueCategory.UserPeakParam7:
                    return peaks.Sum(p => p.Doubles[6]);
                case ComponentParamValueCategory.UserPeakParam8:
                    return peaks.Sum(p => p.Doubles[7]);
                case ComponentParamValueCategory.UserPeakParam9:
                    return peaks.Sum(p => p.Doubles[8]);
                case ComponentParamValueCategory.UserPeakParam10:
                    return peaks.Sum(p => p.Doubles[9]);
                case ComponentParamValueCategory.FormulaValue1:
                    // FormulaValue1 maps to Value0, shifting by one like the user parameters.
                    return peaks.Sum(p => p.FormulaResult.Value0);
                case ComponentParamValueCategory.FormulaValue2:
                    return peaks.Sum(p => p.FormulaResult.Value1);
                case ComponentParamValueCategory.FormulaValue3:
                    return peaks.Sum(p => p.FormulaResult.Value2);
                case ComponentParamValueCategory.FormulaValue4:
                    return peaks.Sum(p => p.FormulaResult.Value3);
                case ComponentParamValueCategory.FormulaValue5:
                    return peaks.Sum(p => p.FormulaResult.Value4);
                case ComponentParamValueCategory.FormulaValue6:
                    return peaks.Sum(p => p.FormulaResult.Value5);
                case ComponentParamValueCategory.FormulaValue7:
                    return peaks.Sum(p => p.FormulaResult.Value6);
                case ComponentParamValueCategory.FormulaValue8:
                    return peaks.Sum(p => p.FormulaResult.Value7);
                case ComponentParamValueCategory.FormulaValue9:
                    return peaks.Sum(p => p.FormulaResult.Value8);
                case ComponentParamValueCategory.FormulaValue10:
                    return peaks.Sum(p => p.FormulaResult.Value9);
                default:
                    // A category added to the enum without a case here throws instead of passing
                    // silently.
                    throw new ArgumentOutOfRangeException("category", category, null);
            }
        }

        #endregion Methods
    }
}
