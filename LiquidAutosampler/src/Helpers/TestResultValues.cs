using System.Linq;

namespace LiquidAutosampler.Helpers
{
    /// <summary>
    /// Results from tests
    /// </summary>
    internal enum TestResultValues
    {
        /// <summary>
        ///Test was passed and device is allright
        /// </summary>
        Ok = 1,

        /// <summary>
        /// Test was not passed because something is wrong
        /// </summary>
        Fail = 2
    }
}
