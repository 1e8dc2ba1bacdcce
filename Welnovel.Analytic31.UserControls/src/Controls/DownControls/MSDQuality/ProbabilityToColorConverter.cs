/*
 * Chooses a text brush for a NIST component from its probability and a start/end range, but only
 * while the component is checked. A probability below start gives red, above end gives green, and
 * anything else gives black.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.MSDQuality
{
    public class ProbabilityToColorConverter:MultiValueConverter
    {
        public static ProbabilityToColorConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new ProbabilityToColorConverter());
            }

        }
         private static ProbabilityToColorConverter _instance;

         public override object Convert(object[] values,
                                      Type targetType,
                                      object parameter,
                                      CultureInfo culture)
        {
        try
        {
            if (!MakeStandartCheck(values))
            {
                return Brushes.Black;
            }

            // Expects the values in order: checked flag, range start, range end, component. A
            // value of another type makes the cast throw and lands in the catch, which logs it and
            // falls back to black.
            var isCheked = (bool)values[0];
            var start = (double)values[1];
            var end = (double)values[2];
            var comp = (NISTComponent)values[3];

            if(isCheked && comp!=null)
            {
                var probability =comp.Probability;

                // With start 50 and end 80, probability 40 is red and 90 is green. Values of 50,
                // 65 or 80 stay black, since both bounds are exclusive.
                if (probability < start)
                {
                    return Brushes.Red;
                }

                if (probability > end)
                {
                    return Brushes.Green;
                }
            }

            return Brushes.Black;
        }
        catch(Exception e)
        {
            StaticLog.Log(e, false);
             return Brushes.Black;
        }
        }

      
         public ProbabilityToColorConverter()
         {
         }


    }
}
