/*
 * Attached properties let markup animate a chosen double property of an element whenever a bool
 * flag flips. BoolTrigger's change callback reads ToAnimate, From, To, AnimationTime and EndFalse
 * from the same element at that moment. It builds a DoubleAnimation aimed at the property that
 * ToAnimate names and starts it in a new Storyboard. A true flag runs From to To, and a false flag
 * first passes the pair through Utils.Exchange. The other properties are only read there, so they
 * must already be set when BoolTrigger changes.
 */
using System;
using System.Windows.Media.Animation;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public static class Analytic31Animation
    {
        #region DP ToAnimate

        /// <summary>
        /// Holds the dependency property that BoolTriggerChanged animates; it is wrapped in a
        /// PropertyPath for a DoubleAnimation, so it has to be a property of type double.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ToAnimateProperty =
            System.Windows.DependencyProperty.RegisterAttached(
            "ToAnimate",
            typeof(System.Windows.DependencyProperty),
            typeof(Analytic31Animation),
            new System.Windows.PropertyMetadata(null));

        public static void SetToAnimate(System.Windows.DependencyObject element, System.Windows.DependencyProperty value)
        {
            element.SetValue(ToAnimateProperty, value);
        }

        public static System.Windows.DependencyProperty GetToAnimate(System.Windows.DependencyObject element)
        {
            return (System.Windows.DependencyProperty)element.GetValue(ToAnimateProperty);
        }

        #endregion

        #region DP BoolTrigger

        /// <summary>
        /// The default is false, and WPF runs BoolTriggerChanged only when the value really
        /// changes, so setting false on a fresh element starts no animation.
        /// </summary>
        public static readonly System.Windows.DependencyProperty BoolTriggerProperty =
            System.Windows.DependencyProperty.RegisterAttached(
            "BoolTrigger",
            typeof(bool),
            typeof(Analytic31Animation),
            new System.Windows.PropertyMetadata(false, BoolTriggerChanged));

        static void BoolTriggerChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Read into local doubles, so whatever Exchange does to them through its ref
            // parameters stays in this run and never changes the attached From and To values.
            var from = GetFrom(d);
            var to = GetTo(d);

            if (false.Equals(e.NewValue))
            {
                Utils.Exchange(ref from, ref to);
            }

            // AnimationTime is taken in seconds; with the 0.2 default, From 0 and To 1, a true
            // trigger animates 0 to 1 over 200 ms.
            var an = new DoubleAnimation(from, to, new System.Windows.Duration(TimeSpan.FromSeconds(GetAnimationTime(d))));
            Storyboard.SetTarget(an, d);
            Storyboard.SetTargetProperty(an, new System.Windows.PropertyPath(GetToAnimate(d)));

            var sb = new Storyboard();
            sb.Children.Add(an);

            // EndFalse only acts in the false direction; when it is null, the property keeps the
            // value where the main animation ended.
            var endFalse = GetEndFalse(d);
            if (endFalse.HasValue)
            {
                if (false.Equals(e.NewValue))
                {
                    // After the main storyboard finishes, a second 0.1 s animation from EndFalse
                    // to EndFalse targets the same property, so the value snaps there; for
                    // example, a fade from 1 to 0 then settles at 0.5 when EndFalse is 0.5. The
                    // handler reuses the captured variable an and reads ToAnimate again at
                    // completion time.
                    sb.Completed += (sender, args) =>
                                {
                                    an = new DoubleAnimation(endFalse.Value, endFalse.Value, TimeSpan.FromSeconds(0.1));
                                    Storyboard.SetTarget(an, d);
                                    Storyboard.SetTargetProperty(an, new System.Windows.PropertyPath(GetToAnimate(d)));

                                    new Storyboard() { Children = { an } }.Begin();
                                };
                }
            }
            sb.Begin();
        }

        public static void SetBoolTrigger(System.Windows.DependencyObject element, bool value)
        {
            element.SetValue(BoolTriggerProperty, value);
        }

        public static bool GetBoolTrigger(System.Windows.DependencyObject element)
        {
            return (bool)element.GetValue(BoolTriggerProperty);
        }

        #endregion

        #region DP AnimationTime

        public static readonly System.Windows.DependencyProperty AnimationTimeProperty =
            System.Windows.DependencyProperty.RegisterAttached(
            "AnimationTime",
            typeof(double),
            typeof(Analytic31Animation),
            new System.Windows.PropertyMetadata(0.2));
        
        public static void SetAnimationTime(System.Windows.DependencyObject element, double value)
        {
            element.SetValue(AnimationTimeProperty, value);
        }

        public static double GetAnimationTime(System.Windows.DependencyObject element)
        {
            return (double)element.GetValue(AnimationTimeProperty);
        }

        #endregion

        #region DP From

        public static readonly System.Windows.DependencyProperty FromProperty =
            System.Windows.DependencyProperty.RegisterAttached(
            "From",
            typeof(double),
            typeof(Analytic31Animation),
            new System.Windows.PropertyMetadata(0.0));

        public static void SetFrom(System.Windows.DependencyObject element, double value)
        {
            element.SetValue(FromProperty, value);
        }

        public static double GetFrom(System.Windows.DependencyObject element)
        {
            return (double)element.GetValue(FromProperty);
        }

        #endregion

        #region DP To

        public static readonly System.Windows.DependencyProperty ToProperty =
            System.Windows.DependencyProperty.RegisterAttached(
            "To",
            typeof(double),
            typeof(Analytic31Animation),
            new System.Windows.PropertyMetadata(0.0));

        public static void SetTo(System.Windows.DependencyObject element, double value)
        {
            element.SetValue(ToProperty, value);
        }

        public static double GetTo(System.Windows.DependencyObject element)
        {
            return (double)element.GetValue(ToProperty);
        }

        #endregion

        #region DP EndFalse

        public static readonly System.Windows.DependencyProperty EndFalseProperty =
            System.Windows.DependencyProperty.RegisterAttached(
            "EndFalse",
            typeof(double?),
            typeof(Analytic31Animation),
            new System.Windows.PropertyMetadata(null));

        public static void SetEndFalse(System.Windows.DependencyObject element, double? value)
        {
            element.SetValue(EndFalseProperty, value);
        }

        public static double? GetEndFalse(System.Windows.DependencyObject element)
        {
            return (double?)element.GetValue(EndFalseProperty);
        }

        #endregion
    }
}
