/*
 * Value converter that paints a process row red when ProcessesUtils.FindProcess knows no process
 * with its id, and transparent when it does.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.Processing
{
    public class ProcessBackgroundBrush : ValueConverter
    {
        private static ProcessBackgroundBrush _instance;

        /// <summary>
        /// One shared converter instance, created the first time it is read.
        /// </summary>
        public static ProcessBackgroundBrush Instance { get { return _instance ?? (_instance = new ProcessBackgroundBrush()); } }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var process = value as Process;
            // Values that are not a Process return Binding.DoNothing, so the bound brush keeps its
            // current value.
            if (process == null)
                return Binding.DoNothing;

            return ProcessesUtils.FindProcess(process.Id) == null ? Brushes.Red : Brushes.Transparent;
        }
    }
}
