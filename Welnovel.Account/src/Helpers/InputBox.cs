using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media;
using System;
using System.Security;

using Welnovel.Account.Properties;

namespace Welnovel.Account.Helpers
{
    /// <summary>
    ///  Input box for managers of parameters
    /// </summary>
    public static class InputBox
    {
        #region Public

        /// <summary>
        ///	 Default text for Ok button
        /// </summary>
        public static string Ok = "OK";

        /// <summary>
        ///	 Default text for Cancel button
        /// </summary>
        public static string Cancel = Resources.Msg_Cancel;
               
        #endregion 
        #region Private

        /// <summary>
        ///	 Set dialog result of the parent window
        /// </summary>
        static void OnClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if ( button == null )
                return;

            Window window = button.Tag as Window;
            if ( window == null )
                return;

            // OK sets true and Cancel sets false. Assigning DialogResult closes the modal window.
            window.DialogResult = !button.IsCancel;                
        }

        /// <summary>
        ///	 Set focus to the input element
        /// </summary>
        static bool SetFocus(IInputElement inputElement)
        {
            if (inputElement == null) 
                return false;

            // Focus() would fail for disabled or non-focusable elements, so returning false lets
            // the caller try the next child.
            if (!inputElement.IsEnabled || !inputElement.Focusable)
                return false;

            return inputElement.Focus();
        }

        /// <summary>
        ///  Show custom dialog window for user input
        /// </summary>
        public static bool ShowModal(string title, UIElement content, double width = Double.NaN, double height = Double.NaN)
        {
            // Owner and icon come from MainWindow, so this requires a running application with a
            // main window.
            Window window = new Window
            {
                Title = title,
                Owner = Application.Current.MainWindow,
                Icon = Application.Current.MainWindow.Icon,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Width = width,
                Height = height,
                UseLayoutRounding = true
            };

            // fix size 
            if (Double.IsNaN(width) && Double.IsNaN(height))
                window.SizeToContent = SizeToContent.WidthAndHeight;

            // fix width
            if (Double.IsNaN(width) && !Double.IsNaN(height))
                window.SizeToContent = SizeToContent.Width;

            // fix height
            if (!Double.IsNaN(width) && Double.IsNaN(height))
                window.SizeToContent = SizeToContent.Height;

            // Row 0 takes the remaining space for the user content, and row 1 sizes to the button
            // bar.
            Grid content_ = new Grid();
            content_.RowDefinitions.Add(new RowDefinition());
            content_.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                        
            // The wrapper is not focusable, so focus goes to the user content itself.
            content_.Children.Add(new ContentControl { Content = content, Focusable = false });

            Border buttonsFrame = new Border
            {
                Background = SystemColors.ControlBrush,
                BorderBrush = SystemColors.ControlDarkBrush,
                BorderThickness = new Thickness(0,1,0,0)
            };
            // The border and the button grid share row 1, so the buttons are drawn over the border
            // background.
            Grid.SetRow(buttonsFrame, 1); 
            content_.Children.Add(buttonsFrame);

            UniformGrid uniformGrid = new UniformGrid
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Rows = 1,
                Margin = new Thickness(4)
            };

            // IsDefault makes Enter click OK, and IsCancel on the next button makes Escape click
            // Cancel. Tag holds the window so the shared OnClick handler can set its result.
            Button button = new Button
            {
                IsDefault = true,
                Content = Ok,
                Margin = new Thickness(4),
                Padding = new Thickness(20, 1, 20, 1),
                Tag = window
            };
            button.Click += OnClick;
            uniformGrid.Children.Add(button);

            button = new Button
            {
                IsCancel = true,
                Content = Cancel,
                Margin = new Thickness(4),
                Padding = new Thickness(20, 1, 20, 1),
                Tag = window
            };
            button.Click += OnClick;
            uniformGrid.Children.Add(button);

            Grid.SetRow(uniformGrid, 1);
            content_.Children.Add(uniformGrid);

            window.Content = content_;
            
            // set focus to the first child of user content
            if (!SetFocus(content))
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(content); i++)
                    if (SetFocus(VisualTreeHelper.GetChild(content, i) as IInputElement))
                        break;

            // Closing the window without a button, such as from the title bar, gives null, which
            // counts as false.
            bool? result = window.ShowDialog();

            return result.GetValueOrDefault();
        }

        /// <summary>
        ///  Show default dialog window for user input
        /// </summary>
        static bool Query(string title, string description, UIElement inputBox)
        {
            StackPanel stackPanel = new StackPanel { Margin = new Thickness(8) };
            stackPanel.Children.Add(new TextBlock { Text = description });
            stackPanel.Children.Add(inputBox);

            // The width is fixed at 300 and the height is left NaN, so the window sizes to content
            // vertically.
            return ShowModal(title, stackPanel, 300);
        }

        #endregion 
        #region Public

        /// <summary>
        ///  Show default input window for text and ask user to input some text
        /// </summary>
        public static bool QueryText(string title, string description, ref string value)
        {            
            // The ref value is replaced only when the user confirms; on cancel the caller keeps
            // its original value.
            TextBox textBox = new TextBox { Text = value };

            if ( !Query(title, description, textBox) )
                return false;

            value = textBox.Text;
            return true;
        }

        /// <summary>
        ///  Show default input window for secured data (password for example) and ask user to input some data
        /// </summary>
        public static bool QueryPassword(string title, string description, ref string password)
        {            
            // As with text, the password is replaced only when the user confirms.
            PasswordBox passwordBox = new PasswordBox { Password = password };

            if (!Query(title, description, passwordBox))
                return false;

            password = passwordBox.Password;
            return true;
        }

        /// <summary>
        ///  Show default input window for secured data (password for example) and ask user to input some data
        /// </summary>
        public static bool QueryPassword(string title, string description, out SecureString password)
        {
            PasswordBox passwordBox = new PasswordBox();
            // The out parameter must be assigned on every path, and it stays null on cancel.
            password = null;

            if (!Query(title, description, passwordBox))
                return false;

            password = passwordBox.SecurePassword;
            return true;
        }

        #endregion 
    }
}
