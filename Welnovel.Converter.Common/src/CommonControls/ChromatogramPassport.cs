/*
 * Turns a bound chromatogram into name/value rows for display. The converter wraps the binding
 * value in a lazily enumerated sequence. That sequence yields the fixed passport fields with
 * localized labels, then any additional items the passport carries. A value that is not a
 * ChromatogramBase gives an empty list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Common.Properties;

namespace Welnovel.Converter.Common.CommonControls
{
    public class PassportParamsSourceConvertor : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return new PassportProperties(value as ChromatogramBase);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The binding is one-way: returning DoNothing leaves the source untouched when the
            // target changes.
            return System.Windows.Data.Binding.DoNothing;
        }
    }

    internal class PassportProperties : IEnumerable<ListItem>
    {
        private readonly ChromatogramBase _chromatogram;

        public PassportProperties(ChromatogramBase chromatogram)
        {
            _chromatogram = chromatogram;
        }

        /// <summary>
        /// This is an iterator, so the passport is read each time the sequence is enumerated, not
        /// when it is built; with no chromatogram it yields nothing.
        /// </summary>
        public IEnumerator<ListItem> GetEnumerator()
        {
            if (_chromatogram != null)
            {
                var passport = _chromatogram.Passport;
                yield return new ListItem { PropertyName = Resources.PassportProperties_GetEnumerator_Analyst, PropertyValue = passport.Analyst };
                // Invariant culture formats the number the same way whatever the UI culture is.
                yield return new ListItem { PropertyName = Resources.PassportProperties_GetEnumerator_Number, PropertyValue = passport.Number.ToString(CultureInfo.InvariantCulture) };
                yield return new ListItem { PropertyName = Resources.PassportProperties_GetEnumerator_Sample, PropertyValue = passport.Sample };
                yield return new ListItem { PropertyName = Resources.PassportProperties_GetEnumerator_Quantity, PropertyValue = passport.Volume.ToString() };
                yield return new ListItem { PropertyName = Resources.PassportProperties_GetEnumerator_Dilution, PropertyValue = passport.Dilution.ToString() };
                yield return new ListItem { PropertyName = Resources.PassportProperties_GetEnumerator_Comments, PropertyValue = passport.Comment.Text };
                // Additional rows follow the six fixed ones, in the collection's own order.
                if (passport.Additional != null)
                {
                    foreach (var i in passport.Additional)
                        yield return i;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
