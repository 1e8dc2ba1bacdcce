using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps.Packaging;

namespace Welnovel.Msd.AutoTune.Helpers
{
    public static partial class XpsReport
    {
        public static DirectoryInfo CreateTempDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        /// <summary>
        /// Runs the action on a new STA thread (WPF charts and documents need one) and waits for
        /// it; an exception of the action is thrown again here.
        /// </summary>
        public static void ThreadSta(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    error = exception;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
        }

        /// <summary>
        /// "600x300" (width x height, in device-independent pixels).
        /// </summary>
        public static Size ParseSize(string value)
        {
            var items = value.Split('x', 'X');
            return new Size(double.Parse(items[0], CultureInfo.InvariantCulture), double.Parse(items[1], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the filled template (a FlowDocument in XAML) to an XPS file; onPackage may add
        /// parts (such as the report's source data) to the package.
        /// </summary>
        public static void WriteXps(string contents, string path, Action<Package> onPackage = null)
        {
            var document = (IDocumentPaginatorSource)XamlReader.Parse(contents);
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            using (var package = Package.Open(path, FileMode.Create))
            {
                using (var xps = new XpsDocument(package))
                    XpsDocument.CreateXpsDocumentWriter(xps).Write(document.DocumentPaginator);
                onPackage?.Invoke(package);
            }
        }

        /// <summary>
        /// A new part of the package, named like a relative path ("Sources\Report.xml").
        /// </summary>
        public static Stream CreateStream(this Package package, string name, CompressionOption compressionOption)
        {
            var uri = PackUriHelper.CreatePartUri(new Uri(name.Replace('\\', '/'), UriKind.Relative));
            return package.CreatePart(uri, "text/xml", compressionOption).GetStream();
        }

        public static void ShowXps(string path)
        {
            Process.Start(path);
        }
    }
}
