using System.Linq;
using Welnovel.Panel.Periphery.ASHeadSpaceClassic;
using Welnovel.Panel.Periphery.Common;
using Xunit;

namespace Welnovel.Headspace.Tests
{
    public class ClassicTests
    {
        // 054: the classic model holds four vials; with double injection they run in pairs (1,2)
        // and (3,4): turning it on brings the second vial of each pair into line with the first, a
        // pair is one analysis, and a vial whose sample volume exceeds the syringe volume is a vial
        // error. (Switching one vial while it is on finds the partner by Vials.IndexOf, which
        // Mono's DependencyObject.Equals does not implement, so that path is not run here.)
        [Fact]
        public void DoubleInjectionPairsVialsAndVolumeAboveSyringeIsAnError()
        {
            var model = new HSCModel();
            Assert.Equal(new[] { 1, 2, 3, 4 }, model.Vials.Select(v => v.VialNumber));
            Assert.Equal(4, model.GetCountAnalyses());

            model.Vials[0].IsEnabled = false;
            model.Method.Parameters.DoubleInjection.Value = true;
            Assert.False(model.Vials[1].IsEnabled);
            Assert.True(model.Vials[3].IsEnabled);
            Assert.Equal(1, model.GetCountAnalyses());
            Assert.Same(model.Vials[2], model.GetVial(0));
            Assert.Null(model.GetVial(1));

            Assert.False(model.HaveError);
            model.Vials[3].SampleInfo = new SampleInfo { SampleVolume = model.Method.SyringeParam.SyringeVolume.Value + 0.5 };
            Assert.True(model.HaveError);
        }
    }
}
