/*
 * Keeps a WPF window inside the virtual screen area. Setting the attached IsEnabled property to
 * true on a Window hooks its Loaded event. On load, Top and Left are raised to at least zero, then
 * the size is capped at the virtual screen size. The window is then moved back so its bottom and
 * right edges fit.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.ThirdPartyClasses
{
    public class WindowPositionBehavior
    {
        /// <summary>
        /// Attached bool that defaults to false; each change runs IsEnabledChanged, which acts only
        /// when the target is a Window.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(WindowPositionBehavior),
            new FrameworkPropertyMetadata(false, IsEnabledChanged));

        public static void SetIsEnabled(Window window, bool value)
        {
            window.SetValue(IsEnabledProperty, value);
        }

        public static bool GetIsEnabled(Window window)
        {
            return (bool)window.GetValue(IsEnabledProperty);
        }

        static void IsEnabledChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var window = dependencyObject as Window;
            if (window == null)
                return;

            // Detaching first means that setting true twice still leaves a single Loaded handler,
            // and setting false leaves none.
            window.Loaded -= WindowLoaded;
            if (!(bool)e.NewValue)
                return;

            window.Loaded += WindowLoaded;
        }

        static void WindowLoaded(object sender, RoutedEventArgs e)
        {
            WindowPositionBehavior.CorrectWindowPosition(sender as Window);
        }

        public static void CorrectWindowPosition(Window window)
        {
            try
            {
                if (window == null)
                    return;

                //The screen widthrange(SystemParameters.VirtualScreenWidth) and height
                //range (SystemParameters.VirtualScreenHeight) changes depending on 
                //calls to window.Left or window.Width for some reason, so cache them here.
                double screenWidth = SystemParameters.VirtualScreenWidth,
                       screenHeight = SystemParameters.VirtualScreenHeight;

                //Constrains the Left/Top of the window to visible screen.
                if (window.Top < 0)
                    window.Top = 0;

                if (window.Left < 0)
                    window.Left = 0;

                // Sizes are compared through ActualHeight and ActualWidth, the rendered size, but
                // the cap is written to Height and Width.
                if (window.ActualHeight > screenHeight)
                    window.Height = screenHeight;

                if (window.ActualWidth > screenWidth)
                    window.Width = screenWidth;

                // Moves the window up so its bottom edge meets the screen height; for example,
                // screen height 1080, Top 900 and ActualHeight 400 give Top 680.
                if ((window.Top + window.ActualHeight) > screenHeight)
                    window.Top = screenHeight - window.ActualHeight;

                if ((window.Left + window.ActualWidth) > screenWidth)
                    window.Left = screenWidth - window.ActualWidth;
            }
            catch (Exception)
            {
            }
        }
    }
}
