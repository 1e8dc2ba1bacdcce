/*
 * Extends the chromatogram plot with Controlled, a reference value that the Y auto-range must
 * include. It also adds a render routine that draws a parameter's controlled-value history as a
 * stepped line with a caption. ViewAllY keeps the base behaviour until Controlled is set and the
 * first channel has samples. It then widens the first channel's Y view and raises RangeY.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.IPC;
using Welnovel.Panel.Common.Helpers;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;
using Param = Welnovel.Panel.Common.Param;

namespace Welnovel.Panel.UI.Controls
{
    internal class HistoryPlot : ChromatogramPlot, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Red marks wrong parameters; NormBrush is a partly transparent colour used for the step
        /// line otherwise.
        /// </summary>
        private static readonly Brush WrongBrush = Brushes.Red;
        private static readonly Brush NormBrush = new SolidColorBrush(Color.FromArgb(0xAA, 0x67, 0xE2, 0x8C));
        /// <summary>
        /// The default is NaN, which means there is no controlled value and ViewAllY keeps the base
        /// behaviour.
        /// </summary>
        public static readonly DependencyProperty ControlledProperty =
            DependencyProperty.Register("Controlled", typeof(double), typeof(HistoryPlot),
                new PropertyMetadata(double.NaN));

        private readonly Typeface _typeface;
        private readonly double _fontSize;
        
        #endregion

        public double Controlled
        {
            get { return (double) GetValue(ControlledProperty); }
            set { SetValue(ControlledProperty, value); }
        }

        public override void ViewAllY()
        {
            if (double.IsNaN(Controlled) || (Channels.Count < 1) || (Channels[0].Samples.Data.Count == 0))
            {
                base.ViewAllY();
                return;
            }

            var channel = Channels[0];
            // The segment spans the sample indices covered by the current X view, so only visible
            // data sets the range.
            var segment = new ListSegment<double>(channel.Samples.Data, channel.Samples.TimeToIndex(X.View.Minimum),
                channel.Samples.TimeToIndex(X.View.Maximum));

            double min = Math.Min(segment.Min(), Controlled);
            double max = Math.Max(segment.Max(), Controlled);

            // This adds a 1% margin. For visible samples 10..50 with Controlled 60, min is 10 and
            // becomes 9.9, and max is 60 and becomes 60.6.
            min -= (min*0.01);
            max += (max*0.01);

            var view = Channels[0].ViewY;

            // The view is only widened and never shrunk. BeginInit and EndInit batch the two bound
            // changes.
            view.BeginInit();
            if (view.Maximum < max)
            {
                view.Maximum = max;
            }
            if (view.Minimum > min)
            {
                view.Minimum = min;
            }
            view.EndInit();
            OnPropertyChanged("RangeY");
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void HistoryPlotRender(DrawingContext context, ViewHelper x, ViewHelper y)
        {         
            // Nothing is drawn unless the data context is a Param with a ChromatographChannel and
            // an IInstrument2 owner.
            var param = DataContext as Param;
            if (param == null)
            {
                return;
            }
            var channel = param.Channel as ChromatographChannel;
            if (channel == null)
            {
                return;
            }
            if (!(param.Owner is IInstrument2))
            {
                return;
            }

            // The caption is red for a wrong parameter or when there are no channels; otherwise it
            // uses the first channel's brush.
            var brush = param.Wrong ? WrongBrush : Channels.Count == 0 ? WrongBrush : Channels[0].Brush;
            var lineBrush = param.Wrong ? WrongBrush : NormBrush;

            double previousValue = double.NaN;
            int previousIndex = 0;
            // Each history entry spans 1/60 of an X unit. For [NaN, 5, 5, 7], the NaN-to-5 step
            // fails the comparison, so nothing is drawn. At i=3 it draws a horizontal line at 5
            // from 0 to 3/60 and a vertical line from 5 to 7 at 3/60.
            for (var i = 0; i < channel.ControlledHistory.Count; i ++)
            {
                double currentValue = channel.ControlledHistory[i];
                if (Math.Abs(previousValue - currentValue) > float.Epsilon && !double.IsNaN(currentValue))
                {
                    context.DrawLine(new Pen(lineBrush, 1),
                        new Point(x.ValueToPoint(previousIndex/60.0), y.ValueToPoint(previousValue)),
                        new Point(x.ValueToPoint(i/60.0), y.ValueToPoint(previousValue)));
                    context.DrawLine(new Pen(lineBrush, 1),
                        new Point(x.ValueToPoint(i/60.0), y.ValueToPoint(previousValue)),
                        new Point(x.ValueToPoint(i/60.0), y.ValueToPoint(currentValue)));

                    previousIndex = i;
                }
                previousValue = currentValue;
            }

            // Extends the last value to the end of the history; for the example above, a line at 7
            // from 3/60 to 4/60.
            if (!double.IsNaN(previousValue))
            {
                context.DrawLine(new Pen(lineBrush, 1),
                    new Point(x.ValueToPoint(previousIndex/60.0), y.ValueToPoint(previousValue)),
                    new Point(x.ValueToPoint(channel.ControlledHistory.Count/60.0), y.ValueToPoint(previousValue)));
            }

            // The caption is device name, device number, "-", parameter name, then the measured
            // value to two decimals, drawn at the top-left corner.
            var text = new FormattedText(
                string.Format("{0}{1}-{2} = {3:F2}", param.Info.Device.Name, param.Id.DeviceNumber, param.Info.Name,
                    ParamValueHelper.GetValue<double>(param, p => p.Measured)),
                CultureInfo.InvariantCulture, FlowDirection.LeftToRight, _typeface, _fontSize, brush);

            context.DrawText(text, new Point(0, 0));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
