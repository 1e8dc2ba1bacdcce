using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Tests
{
    public class BaseSettingsTests
    {
        private const string SettingsId = "Rennodex.Chromatogram.SettingsTest.Process";

        private class Settings : BaseSettings
        {
            public Settings(PluginData data, Extras extras) : base(SettingsId, data, extras) { }

            public double Width
            {
                // The default 2.0 applies only when the process extras lack Width; here they hold
                // 7.0.
                get { return Get("Width", 2.0); }
                set { Set("Width", value); }
            }

            public string Sample
            {
                get { return Get("Sample", "none"); }
                // Chromatogram-level values go into the chromatogram's extras, grouped as "Input"
                // plus the settings Id and shown under the given name.
                set { Set("Sample", value, VariableLevel.Chromatogram, "Проба"); }
            }

            public int Runs
            {
                get { return Get("Runs", 3); }
                // Project-level values stay out of the process extras. A new Settings on the same
                // data still reads 5.
                set { Set("Runs", value, VariableLevel.Project); }
            }

            public int Slot
            {
                get { return Get("Slot", 1); }
                // Without a key, the value is stored under the property name, "Slot".
                set { Set(value); }
            }
        }

        [Fact]
        public void SettingsAreKeptPerProcessChromatogramAndProject()
        {
            var data = new PluginData { Package = ChromatogramFileTests.CreatePackage(false) };
            var processExtras = new Extras { new Extra { Key = "Width", Value = 7.0 } };
            var changed = string.Empty;

            var settings = new Settings(data, processExtras);
            // PropertyChanged is expected once per set, in the order the properties are set.
            settings.PropertyChanged += (sender, e) => changed += e.PropertyName + ";";
            settings.Sample = "A1";
            settings.Runs = 5;
            settings.Slot = 4;

            Assert.Equal(7.0, settings.Width);
            Assert.Equal(4, processExtras["Slot"].Value);
            var chromatogramExtra = data.Package.Chromatogram.Extras["Sample"];
            Assert.Equal("A1", chromatogramExtra.Value);
            Assert.Equal("Input" + SettingsId, chromatogramExtra.Group);
            Assert.Equal("Проба", chromatogramExtra.Name);
            Assert.Null(processExtras["Runs"]);
            Assert.Equal(5, new Settings(data, new Extras()).Runs);
            Assert.Equal("Sample;Runs;Slot;", changed);
        }
    }
}
