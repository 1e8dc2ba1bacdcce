using Xunit;

namespace Welnovel.Headspace.Tests
{
    public class AuxTests
    {
        // Welnovel.Periphery.ASHSAux: through the chromatograph the auxiliary headspace sampler is recognised by its
        // identification frame 01 09 (the headspace type), not by another sampler's.
        [Fact]
        public void AuxiliarySamplerIsRecognisedByTheHeadspaceIdentificationFrame()
        {
            var plugin = new Welnovel.Periphery.ASHSAux.Plugin();
            Assert.True(plugin.CheckSupport(new byte[] { 0x01, 0x09, 1, 2, 3 }));
            Assert.False(plugin.CheckSupport(new byte[] { 0x01, 0x0E, 1, 2, 3 }));
            Assert.False(plugin.CheckSupport(new byte[] { 0x04, 0x09 }));
        }
    }
}
