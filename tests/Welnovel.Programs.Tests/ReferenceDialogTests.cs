using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;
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

        /// <summary>
        /// Selecting a listed reference wraps it as the window's StringToReferenceConverter does (a WPF converter, so
        /// the wrapper is built here with the same arguments); its tab control shows DataTabs by name.
        /// </summary>
        [Fact]
        public void TheSelectedReferenceShowsItsComponentsAndTablesAsTabs()
        {
            var folder = Path.Combine(Path.GetTempPath(), "refs-" + Guid.NewGuid().ToString("N"));
            try
            {
                Analytic3DataPath.TmpRoot = folder;
                var manager = new ReferenceManager(folder);
                var package = new ReferencePackage();
                package.GetTable("Density").ColNames = new TabRow(new[] { "T", "rho" });
                manager.SerializeReference("Gases", package);
                Assert.Contains("Gases", manager.ReferenceNames);

                var wrapperType = typeof(FormulaParser).Assembly.GetType("Welnovel.Reference.Dialog.Helpers.ReferenceWrapper", true);
                var wrapper = Activator.CreateInstance(wrapperType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { "Gases", manager.GetReference("Gases"), folder, null, new List<string>() }, null);
                var tabs = ((IEnumerable<object>)wrapperType.GetProperty("DataTabs").GetValue(wrapper)).ToArray();

                Assert.Equal(2, tabs.Length);
                Assert.Equal("Density", tabs[1].GetType().GetProperty("Name").GetValue(tabs[1]));
            }
            finally
            {
                Analytic3DataPath.TmpRoot = null;
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
