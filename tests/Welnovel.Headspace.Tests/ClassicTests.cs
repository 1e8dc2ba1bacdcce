using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Periphery.ASHeadSpace;
using Welnovel.Panel.Periphery.ASHeadSpaceClassic;
using Welnovel.Panel.Periphery.Common;
using Xunit;

namespace Welnovel.Headspace.Tests
{
    public class ClassicTests
    {
        // Welnovel.Panel.Periphery.ASHeadSpaceClassic: the classic model holds four vials; with double injection they run in pairs (1,2)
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

        // Welnovel.Panel.Periphery.ASHeadSpace: a replacement that holds the search text, or an empty search, ends.
        [Fact]
        public void ReplaceExEndsWhenTheReplacementHoldsTheSearch()
        {
            var replaced = System.Threading.Tasks.Task.Run(() => "a.b.".ReplaceEx(".", "..") + "|" + "ab".ReplaceEx("", "-"));
            Assert.True(replaced.Wait(5000));
            Assert.Equal("a..b..|-a-b", replaced.Result);
        }

        // Welnovel.Panel.Periphery.ASHeadSpace: a null item before the element is not the element.
        [Fact]
        public void GetFirstPositionSkipsANullItem()
        {
            Assert.Equal(2, new[] { null, "b" }.GetFirstPosition("b"));
        }

        // ASCommon, through Welnovel.Panel.Periphery.ASHeadSpaceClassic's model as the Panel stores a sequence: the method saved into the
        // sequence's dictionary is read back with its own id (the id by which vials name a method).
        [Fact]
        public void AMethodStoredInTheDictionaryKeepsItsId()
        {
            var model = new HSCModel();
            var dic = new Dictionary<string, object>();
            Assert.True(model.SaveToDic(dic));
            var loaded = new HSCModel();
            Assert.True(loaded.LoadFromDic(dic));
            Assert.Equal(model.Method.Id, loaded.Method.Id);
        }

        // HSCPlugin (the classic plugin the Panel loads from bin/Periphery): the program of an
        // analysis names its vial, the partner of a double injection, the sample volume (µl) and
        // the analysis interval (s); the temperature frame 0A fills each registered temperature,
        // Measured from its TempParam value and Controlled from the set point 6 places later.
        [Fact]
        public void PluginCompilesTheAnalysisAndReadsTheTemperatureFrame()
        {
            var model = new HSCModel();
            model.Vials[2].SampleInfo = new SampleInfo { SampleVolume = 0.5 };
            model.Method.Parameters.DoubleInjection.Value = true;
            Assert.Equal(new byte[] { 1, 3, 4, 0xF4, 0x01, 0x08, 0x07 }, HSCPlugin.CompileAnalysis(model, 1));
            Assert.Null(HSCPlugin.CompileAnalysis(model, 2));

            var syringe = new Param("HSC", 1, "HSCSyringeTemp", new ParamInfo("HSC", "HSCSyringeTemp", new DeviceInfo("HSC", DeviceCategory.None)));
            var vial4 = new Param("HSC", 1, "HSCVial4Temp", new ParamInfo("HSC", "HSCVial4Temp", new DeviceInfo("HSC", DeviceCategory.None)));
            var temperatures = new Dictionary<TempParam, Param> { { TempParam.Syringe, syringe }, { TempParam.Vial4, vial4 } };
            var frame = new byte[] { 0x0A }.Concat(new short[] { 1195, 0, 0, 0, 0, 798, 1200, 0, 0, 0, 0, 800 }.SelectMany(BitConverter.GetBytes)).ToArray();
            Assert.True(HSCPlugin.ParseTempCadr(frame, temperatures));
            Assert.Equal(119.5, Convert.ToDouble(syringe.Measured), 6);
            Assert.Equal(120.0, Convert.ToDouble(syringe.Controlled), 6);
            Assert.Equal(79.8, Convert.ToDouble(vial4.Measured), 6);
            Assert.Equal(80.0, Convert.ToDouble(vial4.Controlled), 6);
            Assert.False(HSCPlugin.ParseTempCadr(new byte[] { 0x02, 1, 2 }, temperatures));
        }
    }
}
