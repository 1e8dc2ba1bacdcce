/*
 * Returns true only when the bound value is an AnalysisTask, so null and other task types give
 * false.
 */
using System;
using System.Globalization;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class IsAnalysisConverter : ConverterBase<IsAnalysisConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is AnalysisTask;
        }
    }
}
