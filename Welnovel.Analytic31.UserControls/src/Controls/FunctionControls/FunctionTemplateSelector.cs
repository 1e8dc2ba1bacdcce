/*
 * Chooses how a calibration function is displayed: the table template is used only for a
 * TabularCalibrationFunction that is not an AverageCalibrationFunction, and every other value gets
 * the common template.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.FunctionControls
{
    public class FunctionTemplateSelector: DataTemplateSelector
    {
        public DataTemplate CommonTemplate { get; set; }
        public DataTemplate TableFunctionTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is TabularCalibrationFunction) || item is AverageCalibrationFunction)
                return CommonTemplate;
            return TableFunctionTemplate;
        }
    }
}
