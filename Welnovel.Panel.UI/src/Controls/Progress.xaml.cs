/*
 * Draws a progress bar from two dependency properties, a percentage and a fill brush. A
 * multi-value converter turns a container width and that percentage into the width of the filled
 * part.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Welnovel.Panel.UI.Common.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Controls
{
    internal class ProgressWidthConverter : MultiConverterBase<ProgressWidthConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double width = values[0] as double? ?? 0;
            // A missing or non-double width counts as 0. A missing percentage counts as 1, and
            // values above 100 are capped, so 250 becomes 100 and the fill never exceeds the
            // width.
            double percents = Math.Min(values[1] as double? ?? 1, 100);
            
            // Width 200 with 30 percent gives 200 * 30 / 100 = 60.
            return (width * percents) / 100;
        }
    }

    /// <summary>
    /// Defines progress bar
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class Progress : UserControl
    {
        public static readonly DependencyProperty PercentsProperty = DependencyProperty.Register("Percents", typeof(double), typeof(Progress), new PropertyMetadata((double)0));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(Progress), new FrameworkPropertyMetadata(Brushes.LimeGreen));

        
        /// <summary>Returns or sets progress percents</summary>
        public double Percents { get { return (double) GetValue(PercentsProperty); } set { SetValue(PercentsProperty, value); } }
        public Brush Fill { get { return (Brush) GetValue(FillProperty); } set { SetValue(FillProperty, value); } }

        public Progress() { InitializeComponent(); }
    }
}
