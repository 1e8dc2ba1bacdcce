using Welnovel.Analytic31.Combine.SolverMn;
using Xunit;

namespace Welnovel.Combine.Tests
{
    public class SolverTests
    {
        [Fact]
        public void SolverEmulationFindsTheMethaneNumberOfAGas()
        {
            var solver = new SolverMn();
            solver.Init();

            var result = solver.FindFast(95, 3, 1, 0.5, 0.5);

            // The emulated Excel solver drives the sheet's error cell (k272) to zero: a lean natural gas
            // has a methane number in the low eighties.
            Assert.InRange(result.Methane, 75, 90);
            Assert.InRange(result.Err, 0, 1e-3);
            Assert.Equal(16, result.Matrix.Length);
        }
    }
}
