using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.ReportHelper.UserControls
{
    /// <summary>
    /// Edits the PDF page margins, in centimetres, in the form PageMargins reads: "left top right bottom".
    /// </summary>
    public class PdfMarginsEditor : UserControl
    {
        public event Action<string> Result;

        public PdfMarginsEditor(string margins)
        {
            // The shorthand of 1 to 4 values is opened out to the four sides, as PageMargins does.
            var values = (margins ?? string.Empty).Replace(",", ".").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string[] sides;
            // The sides are read in the order left, top, right, bottom. For example, "1 2" gives 1
            // 2 1 2 and "1 2 3" gives 1 2 3 2.
            switch (values.Length)
            {
                case 1: sides = new[] { values[0], values[0], values[0], values[0] }; break;
                case 2: sides = new[] { values[0], values[1], values[0], values[1] }; break;
                case 3: sides = new[] { values[0], values[1], values[2], values[1] }; break;
                case 4: sides = values; break;
                // Empty input, or more than four values, falls back to 1.5 cm on every side.
                default: sides = new[] { "1.5", "1.5", "1.5", "1.5" }; break;
            }

            var grid = new Grid { Margin = new Thickness(5) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            var names = new[] { "Левое, см", "Верхнее, см", "Правое, см", "Нижнее, см" };
            var boxes = new TextBox[4];
            for (int i = 0; i < 4; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var label = new TextBlock { Text = names[i], Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
                Grid.SetRow(label, i);
                grid.Children.Add(label);
                // The boxes show the side texts as given, so a value that is not a number appears
                // unchanged.
                boxes[i] = new TextBox { Text = sides[i], Margin = new Thickness(2) };
                Grid.SetRow(boxes[i], i);
                Grid.SetColumn(boxes[i], 1);
                grid.Children.Add(boxes[i]);
            }
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (sender, args) =>
            {
                var result = new string[4];
                for (int i = 0; i < 4; i++)
                {
                    double value;
                    // A comma is accepted as the decimal mark and the invariant culture writes a
                    // dot, so "2,25" becomes "2.25". Text that does not parse keeps the side's
                    // original text.
                    result[i] = double.TryParse(boxes[i].Text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                        ? value.ToString(CultureInfo.InvariantCulture)
                        : sides[i];
                }
                // The result always has exactly four values separated by single spaces.
                Result?.Invoke(string.Join(" ", result));
            };
            var panel = new StackPanel();
            panel.Children.Add(grid);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
