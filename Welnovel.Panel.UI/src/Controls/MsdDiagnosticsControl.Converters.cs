/*
 * Maps a QueueItemPhase to one of three brushes set through its properties; values only flow from
 * the source to the target.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.UI.Common;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    internal class PhaseToIconConverter : IValueConverter
    {
        public Brush ProcessingBrush
        {
            get;
            set;
        }

        public Brush SuccessBrush
        {
            get;
            set;
        }

        public Brush FaultedBrush
        {
            get;
            set;
        }

        /// <summary>
        /// Null or an unset value gives null. Starting gives ProcessingBrush, Completed gives
        /// SuccessBrush, and both Faulted and Canceled share FaultedBrush. Any other phase throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return null;
            }
            switch ((QueueItemPhase)value)
            {
                case QueueItemPhase.Starting:
                    return this.ProcessingBrush;
                case QueueItemPhase.Completed:
                    return this.SuccessBrush;
                case QueueItemPhase.Faulted:
                    return this.FaultedBrush;
                case QueueItemPhase.Canceled:
                    return this.FaultedBrush;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns Binding.DoNothing, so even a two-way binding never writes a phase back to its
        /// source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
