/*
 * Wraps a search result for reporting. Each of its triangles becomes a ReportTriangle that carries
 * the report settings, the NIST database and the result's start and end mass narrowed to float.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.SearchResult;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.NIST.Classes;

namespace Welnovel.Analytic31.ViewModel.Classes
{
  public class ReportMSDSearchResult
  {
    private readonly MSDSearchResult _msdSearchResult;

    public ReportMSDSearchResult(MSDSearchResult msdSearchResult, MSDReportSettings reportSettings, NISTDataBase nistDataBase)
    {
      _msdSearchResult = msdSearchResult;

      // With a null result, Triangles stays null rather than becoming an empty list, so readers
      // must check for null.
      if (msdSearchResult != null)
        Triangles = _msdSearchResult.Triangles.Select(
          triangle => new ReportTriangle(triangle, reportSettings, nistDataBase,
            (float) msdSearchResult.StartMass, (float) msdSearchResult.EndMass)).ToList();
    }

    public List<ReportTriangle> Triangles { get; private set; }
  }
}
