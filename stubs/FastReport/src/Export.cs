// Stand-in for FastReport .NET's exports: each writes the prepared report's text in its own plain form.
using System.IO;
using System.Net;
using System.Text;

namespace FastReport.Export
{
    public class ExportBase : Base
    {
        public virtual void Export(Report report, Stream stream)
        {
            // Every export writes the prepared text as UTF-8, unlike FastReport's exports, which
            // produce real PDF, Excel and other file formats.
            var bytes = Encoding.UTF8.GetBytes(Format(report.PreparedText ?? ""));
            stream.Write(bytes, 0, bytes.Length);
        }

        protected virtual string Format(string text)
        {
            return text;
        }
    }
}

namespace FastReport.Export.Pdf
{
    public class PDFExport : ExportBase
    {
        public bool EmbeddingFonts { get; set; }
    }
}

namespace FastReport.Export.Csv
{
    public class CSVExport : ExportBase
    {
        public string Separator { get; set; } = ";";

        protected override string Format(string text)
        {
            return text.Replace("\t", Separator);
        }
    }
}

namespace FastReport.Export.Html
{
    public class HTMLExport : ExportBase
    {
        public bool SinglePage { get; set; }
        public bool Navigator { get; set; }
        public bool EmbedPictures { get; set; }
        public bool Pictures { get; set; }

        protected override string Format(string text)
        {
            return "<html><body><pre>" + WebUtility.HtmlEncode(text) + "</pre></body></html>";
        }
    }
}

namespace FastReport.Export.Text
{
    public class TextExport : ExportBase
    {
        public bool PageBreaks { get; set; } = true;
    }
}

namespace FastReport.Export.OoXML
{
    public class Excel2007Export : ExportBase { }
    public class Word2007Export : ExportBase { }
    public class XPSExport : ExportBase { }
    public class OOExportBase : ExportBase { }
}

namespace FastReport.Export.Odf
{
    public class ODSExport : ExportBase { }
}
