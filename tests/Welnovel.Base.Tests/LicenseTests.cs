using Welnovel.Cryptography;
using Xunit;

namespace Welnovel.Base.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void VerificationRefusesALicenceWithoutTheKeys()
        {
            var license = new License { Product = "Tests", Hardware = new byte[] { 1, 2, 3 }, Signature = new byte[] { 0, 1, 2, 3 } };

            // The test machine holds no keys, so a made-up signature gives Signature. A null
            // licence gives Missed.
            Assert.Equal(LicenseError.Signature, LicenseManager.Verify(license));
            Assert.Equal(LicenseError.Missed, LicenseManager.Verify((License)null));
        }
    }
}
