using Welnovel.Reference.Dialog.MolarMassHelper;
using Xunit;

namespace Welnovel.Programs.Tests
{
    public class ReferenceDialogTests
    {
        /// <summary>
        /// The reference editor fills a component's molar mass from its formula (MolarMassHelper).
        /// </summary>
        [Fact]
        public void MolarMassIsSummedFromTheFormulaElements()
        {
            Assert.Equal(46.06904, FormulaParser.Parse("C2H6O", PeriodicTable.Instance).Value, 5);
            Assert.Null(FormulaParser.Parse("Xq", PeriodicTable.Instance));
        }
    }
}
