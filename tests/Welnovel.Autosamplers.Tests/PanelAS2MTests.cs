using System.IO;
using System.Linq;
using Welnovel.Panel.Periphery.AS2M;
using Welnovel.Panel.Periphery.ASCommon;
using Xunit;

namespace Welnovel.Autosamplers.Tests
{
    public class PanelAS2MTests
    {
        private static string Washing(ASType type, byte speedDown, double volume)
        {
            ASStatic.Config.ASType = type;
            var compiler = new ASCompiler();
            compiler.StartSequence();
            SolventWashing.MakeWashing(compiler, ASStatic.GetVialCode(ASVials.SourceA), volume, 3, speedDown, 20, 0, AS2MClassicSolventVials.Full);
            compiler.Finish();
            return string.Join(" ", ((MemoryStream)compiler.CompiledStream).ToArray().Select(a => a.ToString("X2")));
        }

        // Welnovel.Panel.Periphery.AS2M: a solvent washing draws from the solvent vial and drains into the drain vial the
        // stage chose, three passes repeated by the Cycle command back to the start of the pass;
        // the China edition drains into the cassette's waste position whatever the stage chose.
        // A fast drain of more than the safe volume first pushes out down to the safe volume at
        // speed 1, then the rest at the chosen speed.
        [Fact]
        public void SolventWashingDrainsIntoItsDrainVialAndRepeatsThePass()
        {
            var as2m = Washing(ASType.AS2M, 1, 5);
            Assert.StartsWith("00 01 FD", as2m);
            Assert.Contains("01 F8", as2m);
            Assert.DoesNotContain("01 F9", as2m);
            Assert.Contains("08 01 00 02", as2m);

            var china = Washing(ASType.AS2MChinaSpec, 1, 5);
            Assert.Contains("01 F9", china);
            Assert.DoesNotContain("01 F8", china);
            Assert.Contains("08 01 00 02", china);

            var safeSteps = ASStatic.Config.Syringe.VolumeToSteps(ASStatic.GetSafeVolume());
            var fast = Washing(ASType.AS2M, 5, 9);
            Assert.Contains(string.Format("05 {0:X2} {1:X2} 00 05 00 00 04", safeSteps & 0xFF, safeSteps >> 8), fast);
        }

        // Welnovel.Panel.Periphery.AS2M: a sequence row names its vials as text ("2-4; 9"); each vial is analysed
        // CountRepeat times in turn, the row is refused edits while it runs, and it is stored and
        // read back with its vials, repeats and second vial.
        [Fact]
        public void SequenceRowExpandsItsVialsRunsEachInTurnAndIsStored()
        {
            ASStatic.Config.ASType = ASType.AS2M;
            var vial = new AS2MVial { VialNumberText = "2-4;9", CountRepeat = 2, VialNumber2 = 5 };
            Assert.Equal(new[] { 2, 3, 4, 9 }, vial.VialNumbers);
            Assert.Equal("2-4; 9", vial.VialNumberText);
            Assert.Equal(8, vial.AnalyseCount);

            vial.CurrentPosition = 5;
            Assert.Equal(4, vial.VialNumber);
            vial.VialNumberText = "1";
            Assert.Equal(4, vial.VialNumbers.Count);
            vial.CurrentPosition = -1;

            var stream = new MemoryStream();
            vial.Save(stream);
            stream.Position = 0;
            var loaded = new AS2MVial();
            loaded.Load(stream);
            Assert.Equal(vial.VialNumbers, loaded.VialNumbers);
            Assert.Equal(2, loaded.CountRepeat);
            Assert.Equal(5, loaded.VialNumber2);
        }

        // Welnovel.Panel.Periphery.AS2M: vials that turn back ("1-3; 2") keep their text, so taking the text in again keeps
        // every vial; a copied row shows the text of its vials.
        [Fact]
        public void SequenceRowTextKeepsVialsThatTurnBack()
        {
            ASStatic.Config.ASType = ASType.AS2M;
            var vial = new AS2MVial { VialNumberText = "1-3;2" };
            Assert.Equal("1-3; 2", vial.VialNumberText);
            vial.VialNumberText = vial.VialNumberText;
            Assert.Equal(new[] { 1, 2, 3, 2 }, vial.VialNumbers);
            Assert.Equal("1-3; 2", vial.Clone().VialNumberText);
        }
    }
}
