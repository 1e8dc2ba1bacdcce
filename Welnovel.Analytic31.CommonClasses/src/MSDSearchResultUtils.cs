/*
 * Extension methods that copy peak points between the MS model (MSPoints, MSTimeResponse) and the
 * chromatogram model (PeakPoints, TimeResponse), field by field, in both directions.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.A4MSD.SearchResult.Common;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Содержит функции преобразования данных между двумя форматами данных полных спектров:
    /// SearchResult, Welnovel.A4MSD.SearchResult.dll (как сохраняем в .A4MSD)
    /// и Chromatogram PeakPoints (лучше для вычисления)
    /// </summary>
    public static class MSDSearchResultUtils
    {
        public static PeakPoints ToPeakPoints(this MSPoints points)
        {
            // Top, Begin and End each go through ToTimeResponce, so a new TimeResponse is built
            // for every point.
            return new PeakPoints
            {
                Top = points.Top.ToTimeResponce(),
                Begin = points.Begin.ToTimeResponce(),
                End = points.End.ToTimeResponce()
            };
        }

        public static TimeResponse ToTimeResponce(this MSTimeResponse msTimeResponse)
        {
            // Copies Response and Time into a new TimeResponse.
            return new TimeResponse
            {
                Response = msTimeResponse.Response,
                Time = msTimeResponse.Time
            };
        }

        public static MSPoints ToMSPoints(this PeakPoints points)
        {
            // Mirrors ToPeakPoints: each of the three points goes through ToMSTimeResponce.
            return new MSPoints
            {
                Begin = points.Begin.ToMSTimeResponce(),
                End = points.End.ToMSTimeResponce(),
                Top = points.Top.ToMSTimeResponce()
            };
        }

        public static MSTimeResponse ToMSTimeResponce(this TimeResponse timeResponse)
        {
            // Inverse of ToTimeResponce: copies Response and Time into a new MSTimeResponse.
            return new MSTimeResponse
            {
                Response = timeResponse.Response,
                Time = timeResponse.Time
            };
		}
    }
}
