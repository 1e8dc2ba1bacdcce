using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using Xunit;

namespace Welnovel.Analytic31.Gui.Tests
{
    /// <summary>
    /// The Processing view (Welnovel.Analytic31.UserControls, shown by Welnovel.Analytic31.ViewModel's ProcessingEx) merges a resource dictionary by a relative
    /// path and reads its icons by key: WPF does not load under Mono, so the compiled views are read from
    /// the assembly's resources as WPF would find them.
    /// </summary>
    public class ProcessingViewTests
    {
        [Fact]
        public void TheDictionaryTheProcessingViewMergesIsCompiledWithTheIconsItReads()
        {
            var assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(ProcessingViewTests).Assembly.Location), "Welnovel.Analytic31.UserControls.dll"));
            var views = new ResourceReader(assembly.GetManifestResourceStream("Welnovel.Analytic31.UserControls.g.resources")).Cast<DictionaryEntry>()
                .ToDictionary(a => (string)a.Key, a => Encoding.UTF8.GetString(((Stream)a.Value).ReadAllBytes()));
            const string view = "controls/downcontrols/processing/processing.baml";
            const string source = "../../../ControlsResources/Icons.xaml";
            Assert.Contains(source, views[view]);

            var merged = new Uri(new Uri("http://component/" + view), source).AbsolutePath.TrimStart('/').ToLowerInvariant();

            Assert.Contains("MinusBtnIcon", views[Path.ChangeExtension(merged, ".baml")]);
            Assert.Contains("MinusBtnDisabledIcon", views[Path.ChangeExtension(merged, ".baml")]);
        }
    }

    internal static class StreamExtensions
    {
        public static byte[] ReadAllBytes(this Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
