/*
 * Declares the three stages FindBegin, FindTop and FindEnd in the Utils namespace. SpectrInfo is a
 * scan-number and time range that counts as a single scan when both scan numbers match. GetText
 * formats it under the invariant culture with two-decimal times, localized unit words and
 * non-breaking spaces, so the decimal separator never follows the user's locale.
 */
using System.Runtime.Serialization;

namespace Welnovel.A4MSD.SearchResult.Utils
{
   enum PeakStage
   {
      FindBegin, FindTop, FindEnd
   }
}

namespace Welnovel.A4MSD.SearchResult.Common
{
   [DataContract]
   public class SpectrInfo
   {
      public static SpectrInfo Create()
      {
         // The -1 values mark an unset range; because both scan numbers match, IsSingle is true on
         // a fresh instance.
         return new SpectrInfo { TimeStart = -1, TimeEnd = -1, StartScanNumber = -1, EndScanNumber = -1 };
      }

      [DataMember(Name = "SSN")] public int StartScanNumber { get; set; }
      [DataMember(Name = "ESN")] public int EndScanNumber { get; set; }

      [DataMember(Name = "TS")]
      public double TimeStart { get; set; }
      [DataMember(Name = "TE")]
      public double TimeEnd { get; set; }
      public bool IsSingle { get { return StartScanNumber == EndScanNumber; } }

      /// <summary>
      /// Collapses the range to one scan, so IsSingle becomes true.
      /// </summary>
      public void SetNumberTime(int scanNumber, double time)
      {
         StartScanNumber = EndScanNumber = scanNumber;
         TimeStart = TimeEnd = time;
      }

      /// <summary>
      /// The single form shows one time and one scan number; the range form shows both ends.
      /// Example: times 1.234 and 2.5 print as 1.23 and 2.50.
      /// </summary>
      public static string GetText(SpectrInfo spectrInfo)
      {
         var pi = spectrInfo; // `pi` - PeakInfo
         char nbSp = Common.Utils.NBSP;
         var min = Properties.Resources.SpectrInfo_GetText_мин;
         var scan = Properties.Resources.SpectrInfo_GetText_скан;
         if (pi.IsSingle)
         {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                 "{0:F2}{2}{3}{2}({4}{2}#{1})",
                                 pi.TimeStart, pi.StartScanNumber, nbSp, min, scan);
         }
         else
         {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                 "{0:F2}{4}-{4}{1:F2}{4}{5}{4}({6}{4}#{2}{4}-{4}#{3})",
                                 pi.TimeStart, pi.TimeEnd,
                                 pi.StartScanNumber, pi.EndScanNumber,
                                 nbSp, min, scan);
         }
      }


      public SpectrInfo() { }
      /// <summary>
      /// Copies all four values, so later changes to the copy leave the source unchanged.
      /// </summary>
      public SpectrInfo(SpectrInfo info)
      {
         StartScanNumber = info.StartScanNumber;
         EndScanNumber = info.EndScanNumber;
         TimeStart = info.TimeStart;
         TimeEnd = info.TimeEnd;
      }
   }
}
