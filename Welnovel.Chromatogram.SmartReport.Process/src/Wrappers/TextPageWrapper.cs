/*
 * Page wrapper with no behaviour beyond PageWrapper, used for pages without column handling; its
 * CreateInstance returns another TextPageWrapper built from the given page and parents.
 */
using FastReport;

namespace Welnovel.Chromatogram.SmartReport.Process.Wrappers
{
    public class TextPageWrapper : PageWrapper
    {
        public TextPageWrapper(PageBase page, DataBand parentDataBand, SubreportObject parentSubReport, Report parentReport)
            : base(page, parentDataBand, parentSubReport, parentReport)
        {
        }

        protected override PageWrapper CreateInstance(ReportPage page, DataBand parentDataBand, SubreportObject parentSubReport, Report parentReport)
        {
            return new TextPageWrapper(page, parentDataBand, parentSubReport, parentReport);
        }
    }
}
