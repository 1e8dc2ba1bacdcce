/*
 * Lets XAML attach an overlay type to a Button. When the value changes to anything other than
 * None, the change callback restyles the button and stores a fresh bordered frame in its Tag. A
 * one-shot Loaded handler then animates that frame's border colour between yellow and red for as
 * long as the button lives. Changing the value back to None does nothing, so the style, the Tag
 * and any running animation stay as they are.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.SpecialControls
{
    public static class ButtonAttr
    {
        public static readonly DependencyProperty OverlayTypeProperty = 
            DependencyProperty.RegisterAttached("OverlayType", typeof (OverlayType), typeof (ButtonAttr),
            new PropertyMetadata(OverlayType.None, ValueChanged));

        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // NewValue arrives boxed as object, so it is compared with Equals against the enum
            // value rather than with ==.
            if (!OverlayType.None.Equals(e.NewValue))
            {
                // The as-cast yields null when the property is attached to something other than a
                // Button, and SetupButton then returns without doing anything.
                SetupButton(d as Button);
            }
        }

        private static void SetupButton(Button button)
        {
            if (button == null)
                return;
            button.Style = GuiUtils.TryFindResource("Analytic31SimpleOverlayButtonStyle") as Style;
            // The Tag is the only link the Loaded handler has to this border, so anything else
            // written to Tag later stops the animation from being set up.
            button.Tag = CreateBorder();
            button.Loaded += button_Loaded;
        }

        private static void button_Loaded(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;
            // The handler unsubscribes itself first, so a later Loaded event, for example after
            // the button re-enters the visual tree, does not start a second storyboard.
            button.Loaded -= button_Loaded;
            var border = button.Tag as Border;
            if (border == null)
                return;

            Color colorOn = Colors.Yellow;
            Color colorOff = Colors.Red;
            // Each pass runs from yellow to red in 0.7 s, and AutoReverse returns it to yellow, so
            // one full flash cycle takes 1.4 s.
            var colorAnim = new ColorAnimation(colorOn, colorOff, new Duration(TimeSpan.FromSeconds(0.7)))
                                      {
                                          FillBehavior = FillBehavior.Stop,
                                          AutoReverse = true
                                      };
            Storyboard.SetTarget(colorAnim, border);
            // The path reaches the Color of the border's brush, so it depends on BorderBrush being
            // the SolidColorBrush that CreateBorder assigns.
            Storyboard.SetTargetProperty(colorAnim, new PropertyPath("(Border.BorderBrush).(SolidColorBrush.Color)"));
            var sb = new Storyboard{RepeatBehavior = RepeatBehavior.Forever, Children = {colorAnim}};
            sb.Begin();
        }

        private static object CreateBorder()
        {
            return new Border
                       {
                           BorderThickness = new Thickness(2),
                           BorderBrush = Brushes.Yellow
                       };
        }

        public static void SetOverlayType(Button element, OverlayType value)
        {
            element.SetValue(OverlayTypeProperty, value);
        }

        public static OverlayType GetOverlayType(Button element)
        {
            return (OverlayType) element.GetValue(OverlayTypeProperty);
        }
    }
}
