/*
 * Diagnostic check on a named component. It gathers every peak across all channels whose name
 * equals ComponentId, sums one chosen quantity over them, and sets the error flag when the sum
 * falls outside Min..Max. The static GetValue does the summing and returns NaN when there are no
 * peaks, which Process treats as nothing to check.
 */
using System;
using System.Linq;
using Welnovel.Analytic.ModBus.ModBusParams.ComponentParam;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Diagnostics.Process.Model
{
    public class ComponentDiagnosticParam : DiagnosticParam
    {
        #region Fields

        /// <summary>
        /// Static but neither readonly nor const, so the Id override returns whatever value this
        /// field currently holds.
        /// </summary>
        public static string ID = "ComponentDiagnosticParam";

        #endregion Fields

        #region Properties

        public override string Id
        {
            get { return ID; }
        }

        public override string Name
        {
            // Fixed display name, not taken from resources as SignalDiagnosticParam's name is.
            get { return "Компонент"; }
        }

        public const string ComponentIdPropertyName = "ComponentId";
        private string _componentId;

        public const string ValueCategoryPropertyName = "ValueCategory";
        private ComponentParamValueCategory _valueCategory;

        /// <summary>
        /// Compared ordinally and case-sensitively against peak names.
        /// </summary>
        public string ComponentId
        {
            get { return _componentId; }
            set { SetProperty(ref _componentId, value, ComponentIdPropertyName); }
        }

        /// <summary>
        /// Selects which per-peak quantity GetValue sums.
        /// </summary>
        public ComponentParamValueCategory ValueCategory
        {
            get { return _valueCategory; }
            set { SetProperty(ref _valueCategory, value, ValueCategoryPropertyName); }
        }
        #endregion Properties

        #region Methods

        public override void Process(PluginData pluginData)
        {
            // Cleared first so a flag from the previous run does not survive when no peak matches
            // or the sum is NaN.
            RemoveError();
            // string.Equals matches a null ComponentId only to peaks with a null name; peaks
            // sharing the name in several channels are all summed together.
            var result = GetValue(
                pluginData.Package.Chromatogram.Channels.SelectMany(ch => ch.Peaks).Where(p => string.Equals(ComponentId, p.Name)).ToArray(), ValueCategory);

            // A NaN in any summed term makes the whole sum NaN, so such data is skipped the same
            // way as having no peaks.
            if (double.IsNaN(result))
                return;

            // Bounds are inclusive: a sum equal to Min or Max passes. If Min is greater than Max,
            // every value fails, e.g. Min 5, Max 3 and a sum of 4 trips the Max test.
            if (result > Max || result < Min)
                SetError();
        }

        /// <summary>
        /// Example: two matching peaks with Area 1.5 and 2.5 and category Area give 4.0. Empty
        /// input returns NaN before the switch, so an unknown category throws only when peaks
        /// exist.
        /// </summary>
        public static double GetValue(Peak[] peaks, ComponentParamValueCategory category)
        {
            if (peaks == null || peaks.Length == 0)
                return double.NaN;

            switch (category)
            {
                case ComponentParamValueCategory.Concentration:
                    return peaks.Sum(p => p.Calculation.Concentration.Value);
                case ComponentParamValueCategory.Area:
                    return peaks.Sum(p => p.Calculation.Area);
                case ComponentParamValueCategory.Height:
                    return peaks.Sum(p => p.Calculation.Height);
                case ComponentParamValueCategory.Time:
                    return peaks.Sum(p => p.Calculation.Time);
                case ComponentParamValueCategory.Number0:
                    // User parameters: Number0 reads Doubles[0] and Number9 reads Doubles[9].
                    return peaks.Sum(p => p.Doubles[0]);
                case ComponentParamValueCategory.Number1:
                    return peaks.Sum(p => p.Doubles[1]);
                case ComponentParamValueCategory.Number2:
                    return peaks.Sum(p => p.Doubles[2]);
                case ComponentParamValueCategory.Number3:
                    return peaks.Sum(p => p.Doubles[3]);
                case ComponentParamValueCategory.Number4:
                    return peaks.Sum(p => p.Doubles[4]);
                case ComponentParamValueCategory.Number5:
                    return peaks.Sum(p => p.Doubles[5]);
                case ComponentParamValueCategory.Number6:
                    return peaks.Sum(p => p.Doubles[6]);
                case ComponentParamValueCategory.Number7:
                    return peaks.Sum(p => p.Doubles[7]);
                case ComponentParamValueCategory.Number8:
                    return peaks.Sum(p => p.Doubles[8]);
                case ComponentParamValueCategory.Number9:
                    return peaks.Sum(p => p.Doubles[9]);
                // The ten UserFunctionResult cases map category N to FormulaResult.ValueN in the
                // same way.
                case ComponentParamValueCategory.UserFunctionResult0:
                    // UserFunctionResult0 reads Value0, like the user parameters.
                    return peaks.Sum(p => p.FormulaResult.Value0);
                case ComponentParamValueCategory.UserFunctionResult1:
                    return peaks.Sum(p => p.FormulaResult.Value1);
                case ComponentParamValueCategory.UserFunctionResult2:
                    return peaks.Sum(p => p.FormulaResult.Value2);
                case ComponentParamValueCategory.UserFunctionResult3:
                    return peaks.Sum(p => p.FormulaResult.Value3);
                case ComponentParamValueCategory.UserFunctionResult4:
                    return peaks.Sum(p => p.FormulaResult.Value4);
                case ComponentParamValueCategory.UserFunctionResult5:
                    return peaks.Sum(p => p.FormulaResult.Value5);
                case ComponentParamValueCategory.UserFunctionResult6:
                    return peaks.Sum(p => p.FormulaResult.Value6);
                case ComponentParamValueCategory.UserFunctionResult7:
                    return peaks.Sum(p => p.FormulaResult.Value7);
                case ComponentParamValueCategory.UserFunctionResult8:
                    return peaks.Sum(p => p.FormulaResult.Value8);
                case ComponentParamValueCategory.UserFunctionResult9:
                    return peaks.Sum(p => p.FormulaResult.Value9);
                default:
                    // Reached only for values outside the listed members, such as an integer cast
                    // to the enum.
                    throw new ArgumentOutOfRangeException("category", category, null);
            }
        }

        #endregion Methods
    }
}
