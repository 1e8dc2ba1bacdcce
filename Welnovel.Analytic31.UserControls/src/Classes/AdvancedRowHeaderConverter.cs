/*
 * Builds the row-header glyph for a grid row: it compares the row's record with the current record
 * and checks the row's selection flag, then returns a new AdvancedTextBlock holding a filled dot,
 * a hollow dot or no text.
 */
using System;
using System.Globalization;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Classes
{
    internal class AdvancedRowHeaderConverter : MultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var result = new AdvancedTextBlock();
            // When MakeStandartCheck rejects the inputs, the caller gets an empty text block,
            // never null.
            if (!MakeStandartCheck(values))
            {
                return result;
            }

            // Any failure, such as values[1] not being a bool, is swallowed and the block is
            // returned with whatever text it had by then.
            try
            {
                var record = values[0];
                var isSelected = (bool) values[1];
                var currentRecord = values[2];

                // This is reference comparison on object, and the current-record case is checked
                // before selection.
                if (record == currentRecord)
                {
                    result.Text = "●";
                }
                else if (isSelected)
                {
                    result.Text = "◦";
                }
                else
                {
                    result.Text = String.Empty;
                }
            }
            catch
            {
            }

            return result;
        }
    }
}
