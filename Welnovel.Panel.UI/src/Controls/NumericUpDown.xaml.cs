/*
 * Holds an integer Position that increment and decrement commands step by one within Min and Max.
 * The CanExecute handlers disable a step that would leave the range, and the Executed handlers
 * change Position directly. A Position set from outside is not checked against the bounds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Controls.Common;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Interaction logic for NumericUpDown.xaml
    /// </summary>
    public partial class NumericUpDown
    {
        #region DependencyProperties

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(int), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0));

        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(int), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0));

        /// <summary>
        /// With the default bounds of 0 and int.MaxValue, the commands stop at zero and have no
        /// practical upper limit.
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(int), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(int.MaxValue));

        #endregion

        #region Properties

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public int Min
        {
            get { return (int)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public int Max
        {
            get { return (int)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }
        #endregion

        public NumericUpDown()
        {
            InitializeComponent();
        }

        #region Commands

        private void Increment_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Blocked once Position reaches Max, so Position++ never passes it and cannot overflow
            // at int.MaxValue; a Position already above Max also blocks it.
            e.CanExecute = Position < Max;
        }

        private void Increment_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Position++;
        }

        private void Decrement_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Decrement stops at Min; for example, with Min 0, Position 1 can step to 0, and then
            // the command is disabled.
            e.CanExecute = Position > Min;
        }

        private void Decrement_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Position--;
        }

        #endregion
    }
}
