/*
 * Serializable copy of a DigitFormat's rounding, E-notation and decimal-places settings, keyed by
 * the text of its Tag. Formats uses it both for stored values and for default snapshots.
 */
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class SaveDigitFormat
    {
        public static SaveDigitFormat FromDigitFormat(DigitFormat digitFormat)
        {
            return new SaveDigitFormat
                       {
                           Id = digitFormat.Tag.ToString(),
                           RoundWay = digitFormat.RoundWay,
                           UseENotation = digitFormat.UseENotation,
                           DecimalPlaces = digitFormat.DecimalPlaces
                       };
        }

        public string Id { get; set; }

        public RoundWayType RoundWay { get; set; }

        public bool UseENotation { get; set; }

        public int DecimalPlaces { get; set; }

        /// <summary>
        /// Copies the three settings back but leaves the target's Tag as it is, so callers match Id
        /// to Tag first.
        /// </summary>
        public void SetToDigitFormat(DigitFormat digitFormat)
        {
            digitFormat.RoundWay = RoundWay;
            digitFormat.UseENotation = UseENotation;
            digitFormat.DecimalPlaces = DecimalPlaces;
        }
    }
}
