/*
 * Pairs one signal scan range with a list of subtracted noise ranges. It renders them as one line
 * of text built from localized resource strings, with non-breaking spaces between the parts.
 */
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Welnovel.A4MSD.SearchResult.Utils;

namespace Welnovel.A4MSD.SearchResult.Common
{
   [DataContract]
   public class SpectrResultInfo
   {
      /// <summary>
      /// Starts the signal with -1 placeholders and an empty noise list, so GetText works on a
      /// fresh instance.
      /// </summary>
      public static SpectrResultInfo Create()
      {
         return new SpectrResultInfo { Signal = SpectrInfo.Create(), Noise = new List<SpectrInfo>() };
      }

      [DataMember(Name = "S")] public SpectrInfo Signal { get; set; }

      [DataMember(Name = "N")] public List<SpectrInfo> Noise { get; set; }

      /// <summary>
      /// Returns null for null info. Otherwise it writes the peak text and, if there is any noise,
      /// the noise ranges separated by ", ".
      /// </summary>
      public static string GetText(SpectrResultInfo info)
      {
         if (info == null) return null;

         var result = new System.Text.StringBuilder();
         {
            char nbSp = Utils.NBSP;
            result.Append(string.Format(Properties.Resources.SpectrResultInfo_GetText_Пик__0_, nbSp));
            result.Append(SpectrInfo.GetText(info.Signal));

            var noise = info.Noise;
            if (noise.Any())
            {
               result.Append(string.Format(Properties.Resources.SpectrResultInfo_GetText__Вычтен_0_шум__0_, nbSp));
               foreach (var noite in noise)
               {
                  result.Append(SpectrInfo.GetText(noite));
                  result.Append(", ");
               }
               // Drops the trailing ", " left by the loop; the Any check guarantees at least one
               // range was appended.
               result.Length -= 2;
            }
         }
         return result.ToString();
      }
   }
}
