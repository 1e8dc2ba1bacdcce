using Welnovel.Chromatogram.FormulaCalculator.Process;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class FormulaCalculatorTests
    {
        [Fact]
        public void ComputesTheUserFormulasOfTheChromatogram()
        {
            var chromatogram = Signals.Chromatogram(Signals.Channel("FID"));
            var process = new Process(CalculatorFormula.ID);
            var data = Signals.Data(chromatogram, process);
            // The editor edits these formulas; each edit is stored in the process extras at once.
            var settings = new Settings(CalculatorFormula.ID, data, process.Extras);
            // The expected result of 7 means the chromatogram number is 3 here: 3 · 2 + 1.
            settings.Formulas[0].Value = "{.Number} * 2 + 1";
            settings.Formulas[2].Value = "10 / 4";

            Signals.Run(data);

            Assert.Equal(7, chromatogram.FormulaResult[0]);
            // A formula left unset yields 0.
            Assert.Equal(0, chromatogram.FormulaResult[1]);
            Assert.Equal(2.5, chromatogram.FormulaResult[2]);
        }
    }
}
