/*
 * Exercises the group-processing extension through reflection, because it is loaded from the
 * Extension folder and its settings, enums and private steps are reached only from the loaded
 * instance. Each test unwraps a cached proxy, sets settings properties by name and calls the
 * static CheckSettingsStr. A null result means the settings pass, and a non-null one is an error.
 * The passport test runs CycleDest with SetPassportField as the action for each chromatogram, then
 * reloads every chromatogram to check the written operator.
 */
using System;
using System.Linq;
using System.Reflection;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.DataProcess;
using Xunit;

namespace Welnovel.Analytic31.Calculation.Tests
{
    /// <summary>
    /// Group processing: its Calculate builds the WPF result view in the same method (a closure holds
    /// a WPF delegate), so under Mono the test runs the steps Calculate runs for "set passport fields":
    /// CycleDest over the chosen chromatograms with SetPassportField on each.
    /// </summary>
    public class GroupProcessingTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the extensions are initialised only while
        /// Extensions.Calculations is still null and later tests reuse that set.
        /// </summary>
        public GroupProcessingTests()
        {
            Program.Init();
            if (Extensions.Calculations == null)
            {
                Extensions.Init(Paths.Extension);
            }
        }

        [Fact]
        public void SettingPassportFieldsWritesTheOperatorIntoEveryChosenChromatogram()
        {
            // Both chromatograms go into the project "group", and the returned names feed the
            // group's list and the final check.
            var chromatograms = Program.Save("group", Program.Chromatogram(1, "Метан", 1), Program.Chromatogram(2, "Метан", 2));
            // The extension's library is loaded from the Extension folder, so its types are reached
            // through the loaded instance (a cached proxy hands over its real extension).
            var calculation = Extensions.GetExtension("Welnovel.Analytic31.Calculation.GroupProcessing");
            var extension = calculation is CacheCalculation ? ((CacheCalculation)calculation).Instance : calculation;
            // The type is taken from the unwrapped instance, so the GetMethod calls below search
            // the extension's own class rather than the proxy's.
            var type = extension.GetType();
            var settings = extension.GetSettings();
            settings.GroupsInfo[0].Project = Program.Project("group");
            settings.GroupsInfo[0].Chromatograms = chromatograms.ToList();
            var typeProperty = settings.GetType().GetProperty("Type");
            // The enum type exists only in the loaded library, so the value is parsed by name
            // against the property's own type.
            typeProperty.SetValue(settings, Enum.Parse(typeProperty.PropertyType, "SetupPassportField"));
            var passportCopy = settings.GetType().GetProperty("PassportCopy").GetValue(settings);
            passportCopy.GetType().GetProperty("CopyOperator").SetValue(passportCopy, true);
            passportCopy.GetType().GetProperty("Operator").SetValue(passportCopy, "Иванов");
            // CheckSettingsStr is static, hence the null target; null confirms the settings are
            // accepted before the steps run.
            Assert.Null(type.GetMethod("CheckSettingsStr").Invoke(null, new object[] { settings }));

            var store = Common.CreateStore(chromatograms.Last());
            var param = new CalculationObject(null);
            var copy = ((ICloneable)passportCopy).Clone();
            // SetPassportField is overloaded (the last test calls a two-argument one), so the
            // exact five parameter types pick the overload that works on a package.
            var setPassportField = type.GetMethod("SetPassportField", BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(CalculationObject), typeof(IDataStore), typeof(string), typeof(ChromatogramPackageEx), copy.GetType() }, null);
            // CycleDest calls this for each chosen chromatogram, and it forwards to
            // SetPassportField with the shared store and the cloned passport copy.
            Func<CalculationObject, string, ChromatogramPackageEx, bool> action = (p, providerString, packageEx) =>
                (bool)setPassportField.Invoke(extension, new[] { p, store, providerString, packageEx, copy });
            type.GetMethod("CycleDest", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(extension, new object[] { param, store, settings.GroupsInfo[0], LoadOptions.Full, action });

            // Each name is loaded through a fresh store of the project, so the check reads the
            // saved chromatogram, not an object the action held.
            Assert.All(chromatograms, name => Assert.Equal("Иванов", DataHub.CreateStore(Program.Project("group")).DataProvider.Load(name, null).ChromatogramPackage.Chromatogram.User));
        }

        [Fact]
        public void CreatingAMethodWithNoSampleChosenIsASettingsError()
        {
            var calculation = Extensions.GetExtension("Welnovel.Analytic31.Calculation.GroupProcessing");
            var extension = calculation is CacheCalculation ? ((CacheCalculation)calculation).Instance : calculation;
            var settings = extension.GetSettings();
            settings.GroupsInfo[0].Chromatograms = new[] { "a" }.ToList();
            var typeProperty = settings.GetType().GetProperty("Type");
            typeProperty.SetValue(settings, Enum.Parse(typeProperty.PropertyType, "CreateMethod"));
            Assert.NotNull(extension.GetType().GetMethod("CheckSettingsStr").Invoke(null, new object[] { settings }));
        }

        [Fact]
        public void PassportReportTakesASampleNameWithBraces()
        {
            var calculation = Extensions.GetExtension("Welnovel.Analytic31.Calculation.GroupProcessing");
            var extension = calculation is CacheCalculation ? ((CacheCalculation)calculation).Instance : calculation;
            var copy = ((ICloneable)extension.GetSettings().GetType().GetProperty("PassportCopy").GetValue(extension.GetSettings())).Clone();
            copy.GetType().GetProperty("CopySampleName").SetValue(copy, true);
            copy.GetType().GetProperty("SampleName").SetValue(copy, "{A}");
            var sb = new System.Text.StringBuilder();
            // The two-argument overload writes into the StringBuilder, and the assertion requires
            // "{A}" to appear with its braces kept.
            extension.GetType().GetMethod("SetPassportField", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { sb.GetType(), copy.GetType() }, null)
                .Invoke(extension, new[] { sb, copy });
            Assert.Contains("{A}", sb.ToString());
        }
    }
}
