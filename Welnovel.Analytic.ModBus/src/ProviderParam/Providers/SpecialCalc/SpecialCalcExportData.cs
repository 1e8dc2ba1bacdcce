using System;
using System.Collections.Generic;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc
{
    // The special-calculation report as Welnovel.ReportHelper exports it to XML
    // (ReportSectionProcessor.SerializeXml of its ExportData list), read back here with the
    // back-references and paths SpecialCalcWrapper fills in; Welnovel.AnalogTransmitter.DataProvider keeps the same copy for its own
    // SpecialCalcWrapper.
    [Serializable]
    public class ExportData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<ExportDataTable> Tables { get; set; }
    }

    [Serializable]
    public class ExportDataTable
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public ExportData ExportData { get; set; }

        public List<ExportParam> Params { get; set; }
    }

    [Serializable]
    public class ExportParam
    {
        public string Key { get; set; }

        public string Id => Name + " " + Key;

        public string Name { get; set; }

        public object Value { get; set; }

        public string Path { get; set; }

        public ExportDataTable Table { get; set; }
    }
}
