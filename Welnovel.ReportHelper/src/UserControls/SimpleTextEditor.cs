using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.ReportHelper.UserControls
{
    /// <summary>
    /// Edits one text of the report settings; OK hands the text to Result.
    /// </summary>
    public class SimpleTextEditor : UserControl
    {
        public event Action<string> Result;

        /// <summary>
        /// A null text opens as empty. OK hands over the text as typed, line breaks included,
        /// without trimming or checks.
        /// </summary>
        public SimpleTextEditor(string text)
        {
            var textBox = new TextBox
            {
                Text = text ?? string.Empty,
                MinWidth = 300,
                MinHeight = 60,
                AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(5)
            };
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right };
            // Result fires on every OK click. With no subscriber the click does nothing.
            ok.Click += (sender, args) => Result?.Invoke(textBox.Text);
            var panel = new StackPanel();
            panel.Children.Add(textBox);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
