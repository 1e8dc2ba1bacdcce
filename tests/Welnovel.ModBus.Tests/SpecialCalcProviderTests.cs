using System;
using System.Collections.Generic;
using System.IO;
using Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc;
using Xunit;

namespace Welnovel.ModBus.Tests
{
    public class SpecialCalcProviderTests
    {
        [Fact]
        public void ProviderServesTheValueOfAReportWrittenBeforeItWasSetUp()
        {
            // A unique folder so parallel runs do not share the report.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "report.xml");
            // The report as the report helper writes it: CommonInfo with the date of its newest
            // chromatogram, then the calculated values.
            Chromatogram.Model.Helpers.Serializer.SerializeToXml(new List<ExportData>
            {
                new ExportData { Id = "CommonInfo", Tables = new List<ExportDataTable> { new ExportDataTable { Id = "CommonInfo",
                    Params = new List<ExportParam> { new ExportParam { Key = "MaxDate", Value = DateTime.Now.AddHours(-1) } } } } },
                new ExportData { Id = "Gas", Tables = new List<ExportDataTable> { new ExportDataTable { Id = "Result",
                    Params = new List<ExportParam> { new ExportParam { Name = "Methane", Key = "Value", Value = 95.5 } } } } }
            }, file);
            try
            {
                var provider = new SpecialCalcModBusProvider();
                // ValuePath names the data id, the table id, then the parameter's name and key.
                provider.SpecialCalcSettings = new SpecialCalcModBusProviderSettings { FilePath = file, ValuePath = "Gas; Result; Methane Value" };
                Assert.Equal(95.5, provider.Value);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
