/*
 * Picks a background brush by whether the instrument method file exists for the bound sample info.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using System.Globalization;
using System.Linq;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{

    class InstrumentMethodBackgroundConverter : MultiConverterBase<InstrumentMethodBackgroundConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a semicolon-separated list of colour strings, such as
            // "White;Pink". The first is used when the file exists and the second when it does
            // not.
            var colors = ((string)parameter).Split(';').Select(c => (Color)ColorConverter.ConvertFromString(c)).Select(c => new SolidColorBrush(c)).ToArray();
            if (values.Length < 4) return Binding.DoNothing;
            var status = values[0];
            var taskName = values[1];
            var method = values[2];
           
            // The sample info is taken from values[3]. If it is not an IAnalysisSampleInfo,
            // MethodHelper receives null.
            return File.Exists(MethodHelper.GetInstrumentMethodFileName(values[3] as IAnalysisSampleInfo)) ? colors[0] : colors[1];
        }
    }
}
