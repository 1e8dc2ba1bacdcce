using Validation;
using Xunit;

namespace Welnovel.Exports.Tests
{
    /// <summary>The calculations of the validation protocol's flow-accuracy table (its model loads no WPF type).</summary>
    public class ValidationTests
    {
        [Fact]
        public void FlowAccuracyRowGivesCriteriaMeanAndRelativeDeviation()
        {
            var row = new FlowAccuracy { Dfpc = "№1", Flow = 5 };
            Assert.Equal("5±1", row.AcceptanceCriteria);

            row.Measured1 = 10;
            row.Measured2 = 11;
            row.Measured3 = 12;
            Assert.Equal(11, row.Average);
            Assert.Equal(9.091, row.Rsd);

            // Readings whose mean is zero would divide by zero: the last results stay.
            row.Measured1 = -23;
            Assert.Equal(11, row.Average);
            Assert.Equal(9.091, row.Rsd);
        }
    }
}
