using System;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.ReportHelper.UserControls
{
    /// <summary>
    /// Edits a HeaderLayout (header, left, right and footer texts; markers [title], [center], [right],
    /// [analyst]); OK hands it to Result as JSON. A missing layout starts with the given title as header.
    /// </summary>
    public class LogoLayoutEditor : UserControl
    {
        public event Action<string> Result;

        public LogoLayoutEditor(string title, string layout, bool isCombine)
        {
            var serializer = new JavaScriptSerializer();
            HeaderLayout headerLayout = null;
            // Malformed JSON throws and is swallowed below, so the editor opens as if no layout
            // had been given.
            try
            {
                if (!string.IsNullOrEmpty(layout))
                    headerLayout = serializer.Deserialize<HeaderLayout>(layout);
            }
            catch (Exception)
            {
                // A layout that cannot be read is started afresh.
            }
            // This covers an empty layout string, unreadable JSON and JSON that deserializes to
            // null.
            if (headerLayout == null)
                headerLayout = new HeaderLayout(title);

            var grid = new Grid { Margin = new Thickness(5) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });
            for (int i = 0; i < 3; i++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Each box is multi-line, and a null text shows as empty.
            TextBox Box(string text, int row, int column, int span)
            {
                var box = new TextBox { Text = text ?? string.Empty, AcceptsReturn = true, MinHeight = 50, Margin = new Thickness(2) };
                Grid.SetRow(box, row);
                Grid.SetColumn(box, column);
                Grid.SetColumnSpan(box, span);
                grid.Children.Add(box);
                return box;
            }
            // Header and footer span both columns, while left and right share the middle row.
            var header = Box(headerLayout.Header, 0, 0, 2);
            var left = Box(headerLayout.Left, 1, 0, 1);
            var right = Box(headerLayout.Right, 1, 1, 1);
            var footer = Box(headerLayout.Footer, 2, 0, 2);

            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (sender, args) =>
            {
                // The texts are written back into the loaded HeaderLayout. Properties this editor
                // does not show keep their loaded values in the JSON.
                headerLayout.Header = header.Text;
                headerLayout.Left = left.Text;
                headerLayout.Right = right.Text;
                headerLayout.Footer = footer.Text;
                Result?.Invoke(serializer.Serialize(headerLayout));
            };
            var panel = new StackPanel();
            panel.Children.Add(grid);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
