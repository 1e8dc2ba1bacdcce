using Welnovel.Analytic3.UserControls;
using Xunit;

namespace Welnovel.Chromatogram.Tests
{
    public class AboutDialogTests
    {
        [Fact]
        public void LicenceCheckRefusesAKeyThatIsNotSignedForThisComputer()
        {
            var products = new[] { "Analytic3", "NaturalGas2" };

            // A well-formed key not signed for this computer and a string that is no key both give
            // null.
            Assert.Null(CommonAbout.TakeLicense("AB-CD-EF-01-23-45", products));
            Assert.Null(CommonAbout.TakeLicense("not a key", products));
            Assert.False(Welnovel.Cryptography.LicenseManager.Verify("Analytic3"));
        }
    }
}
