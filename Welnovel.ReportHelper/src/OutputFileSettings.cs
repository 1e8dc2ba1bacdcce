namespace Welnovel.ReportHelper
{
    /// <summary>
    /// Where and how a report file is written.
    /// </summary>
    public class OutputFileSettings
    {
        public string PathTarget { get; set; }
        public string PathTemplate { get; set; }
        public int PageWidth { get; set; }
        public bool IsPortrait { get; set; }
        public bool IsNeedOpen { get; set; }
        public PageMargins Margins { get; set; }
    }
}
