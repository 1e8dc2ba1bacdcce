/*
 * Runs one user-formula calculation pass over the plugin's package. Run loads this plugin's
 * settings, collects the ten stored formula strings, and hands them to Utils.FormulaCalculate with
 * the settings' repeat count. It also passes a callback that lets the calculation stop when the
 * parallel options' token is cancelled.
 */
using System.Threading.Tasks;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.FormulaCalculator.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.FormulaCalculator.Process
{
    public class CalculatorFormula : IProcessPlugin
    {
        public const string ID = "Welnovel.Chromatogram.FormulaCalculator.Process";
        public string Id { get { return ID; } }
        public int Order { get; }
        public PluginUse Use { get { return PluginUse.Calculation; } }
        public string Name { get { return Resources.CalculatorFormula_Name_Калькулятор_формул; } }
        public string Icon { get { return Resources.FormulaPlugin_Icon; } }
        public string Group { get { return Resources.CalculatorFormula_Group_Расчет; } }
        public string Description { get { return Resources.CalculatorFormula_Description_Процесс_вычиляет_формулы_заданные_пользователем; } }

        public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            var sets = new Settings(ID, data, settings);

            // IsZeroNullFormula is always set here, and ChromatogramFormulas is the ten-slot array
            // indexed by formula key.
            var formulaParams = new CalculateFormulaParams
            {
                IsZeroNullFormula = true,
                ChromatogramFormulas = sets.GetStringFormulas(),
                CheckCancel = (() => parallel.CancellationToken.ThrowIfCancellationRequested())
            };

            // The repeat count is already limited to 1–20 by the CountRepeat getter.
            Utils.FormulaCalculate(data.Package, sets.CountRepeat, formulaParams);
        }
    }
}
