using System;
using System.IO;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Processes.Tests
{
    /// <summary>A temporary folder removed after the test, with chromatogram files written by the product's serializer.</summary>
    internal sealed class Files : IDisposable
    {
        public readonly string Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "welnovel-" + Guid.NewGuid().ToString("N"));

        public Files()
        {
            Directory.CreateDirectory(Root);
        }

        public string Path(params string[] parts)
        {
            var path = System.IO.Path.Combine(Root, System.IO.Path.Combine(parts));
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>A saved chromatogram of the given purpose and analysis date, last written 'age' days ago.</summary>
        public string Chromatogram(string file, ChromatogramPurpose purpose, DateTime analyseDate, double age)
        {
            var chromatogram = Signals.Chromatogram(new Channel { Name = "FID", IsIntegrable = true });
            chromatogram.Purpose = purpose;
            chromatogram.AnalyseDate = analyseDate;
            ChromatogramPackageSerializer.Serialize(new ChromatogramPackage { Chromatogram = chromatogram }, file);
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddDays(-age));
            return file;
        }

        /// <summary>
        /// Makes this folder the program's data folder, as the setup writes it to the registry
        /// (HKLM\Software\Welnovel\Analytic30, Data); Dispose removes the value again.
        /// </summary>
        public Files AsDataRoot()
        {
            Project.Helpers.Analytic3DataPath.Root = Root;
            Model.Helpers.Analytic3DataPath.Root = Root;
            _dataRoot = true;
            return this;
        }

        private bool _dataRoot;

        public void Dispose()
        {
            if (_dataRoot)
            {
                Project.Helpers.Analytic3DataPath.Root = null;
                Model.Helpers.Analytic3DataPath.Root = null;
            }
            Directory.Delete(Root, true);
        }
    }
}
