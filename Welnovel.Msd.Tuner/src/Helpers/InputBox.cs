/*
 * Builds and shows modal dialogs in code. ShowModal puts any content above an OK/Cancel bar in a
 * window owned by the main window, and the Query helpers wrap a description and a text or password
 * box in it. The buttons carry the window in their Tag, so the shared click handler can set
 * DialogResult, which closes the dialog. Each query writes its value only when the user confirms
 * with OK; the SecureString overload sets null first.
 */
namespace Welnovel.Msd.Tuner.Helpers
{
    using System.Windows;
    using System.Windows.Controls;

    public static class InputBox
    {
        /// <summary>
        /// OK sets DialogResult to true and Cancel sets it to false. A button without a window in
        /// Tag is ignored.
        /// </summary>
        static void OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;
            var window = button.Tag as Window;
            if (window == null)
                return;
            window.DialogResult = !button.IsCancel;
        }

        /// <summary>
        /// Calls Focus only on an enabled, focusable element and reports whether focus was taken.
        /// </summary>
        static bool SetFocus(IInputElement inputElement)
        {
            return inputElement != null && inputElement.IsEnabled && inputElement.Focusable && inputElement.Focus();
        }

        public static bool ShowModal(string title, UIElement content, double width = double.NaN, double height = double.NaN)
        {
            var window = new Window
            {
                Title = title,
                // ReSharper disable PossibleNullReferenceException
                Owner = Application.Current.MainWindow,
                Icon = Application.Current.MainWindow.Icon,
                // ReSharper restore PossibleNullReferenceException
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Width = width,
                Height = height,
                UseLayoutRounding = true
            };
            // A dimension left as NaN is sized to the content; a given dimension stays fixed.
            if (double.IsNaN(width) && double.IsNaN(height))
                window.SizeToContent = SizeToContent.WidthAndHeight;
            if (double.IsNaN(width) && !double.IsNaN(height))
                window.SizeToContent = SizeToContent.Width;
            if (!double.IsNaN(width) && double.IsNaN(height))
                window.SizeToContent = SizeToContent.Height;

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            // Row 0 takes the remaining space for the content, and row 1 sizes to the button bar.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            var contentControl = new ContentControl
            {
                Content = content,
                Focusable = false
            };
            grid.Children.Add(contentControl);

            // The border shares row 1 with the buttons, so it draws the bar's background and top
            // line behind them.
            var border = new Border
            {
                Background = SystemColors.ControlBrush,
                BorderBrush = SystemColors.ControlDarkBrush,
                BorderThickness = new Thickness(0, 1, 0, 0)
            };
            Grid.SetRow(border, 1);
            grid.Children.Add(border);

            // One row lays the two buttons out at equal width, side by side and aligned right.
            var uniformGrid = new System.Windows.Controls.Primitives.UniformGrid
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Rows = 1,
                Margin = new Thickness(4)
            };

            // IsDefault lets Enter press OK; IsCancel does the same with Escape for Cancel.
            var okButton = new Button
            {
                IsDefault = true,
                Content = "OK",
                Margin = new Thickness(4),
                Padding = new Thickness(20, 1, 20, 1),
                Tag = window
            };
            uniformGrid.Children.Add(okButton);
            okButton.Click += OnClick;

            var cancelButton = new Button
            {
                IsCancel = true,
                Content = Properties.Resources.Msg_Cancel,
                Margin = new Thickness(4),
                Padding = new Thickness(20, 1, 20, 1),
                Tag = window
            };
            uniformGrid.Children.Add(cancelButton);
            cancelButton.Click += OnClick;
            Grid.SetRow(uniformGrid, 1);
            grid.Children.Add(uniformGrid);

            window.Content = grid;
            // Tries the content itself, then its direct visual children in order, stopping at the
            // first that takes focus; deeper descendants are not searched. In a Query dialog, the
            // StackPanel and TextBlock are not focusable, so the input box is the first candidate.
            if (!SetFocus(content))
                for (var i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(content); i++)
                    if (SetFocus(System.Windows.Media.VisualTreeHelper.GetChild(content, i) as IInputElement))
                        break;

            // A null result counts as cancelled.
            return window.ShowDialog().GetValueOrDefault();
        }

        /// <summary>
        /// Stacks the description above the input box at a fixed width of 300, with the height
        /// sized to content.
        /// </summary>
        private static bool Query(string title, string description, UIElement inputBox)
        {
            var stackPanel = new StackPanel
            {
                Margin = new Thickness(8)
            };
            stackPanel.Children.Add(new TextBlock
            {
                Text = description
            });
            stackPanel.Children.Add(inputBox);
            return ShowModal(title, stackPanel, 300);
        }

        public static bool QueryText(string title, string description, ref string value)
        {
            var stackPanel = new TextBox
            {
                Text = value
            };
            // Pre-selects the current text so typing replaces it.
            stackPanel.SelectAll();
            if (Query(title, description, stackPanel))
            {
                value = stackPanel.Text;
                return true;
            }
            return false;
        }

        public static bool QueryPassword(string title, string description, ref string password)
        {
            var stackPanel = new PasswordBox
            {
                Password = password
            };
            if (Query(title, description, stackPanel))
            {
                password = stackPanel.Password;
                return true;
            }
            return false;
        }

        public static bool QueryPassword(string title, string description, out System.Security.SecureString password)
        {
            var passwordBox = new PasswordBox();
            // Assigned before showing because out needs a value on every path; it stays null on
            // Cancel.
            password = null;
            if (Query(title, description, passwordBox))
            {
                password = passwordBox.SecurePassword;
                return true;
            }
            return false;
        }
    }
}
