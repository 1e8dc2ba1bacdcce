// Stand-in for FastReport .NET's display formats.
namespace FastReport.Format
{
    public class FormatBase { }

    public class NumberFormat : FormatBase
    {
        public int DecimalDigits { get; set; } = 2;
        public bool UseLocale { get; set; } = true;
        public string DecimalSeparator { get; set; } = ".";
        public string GroupSeparator { get; set; } = "";
    }

    public class CustomFormat : FormatBase
    {
        public string Format { get; set; } = "";
    }

    public class GeneralFormat : FormatBase { }
}
