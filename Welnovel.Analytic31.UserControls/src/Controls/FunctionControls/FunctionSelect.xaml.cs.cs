/*
 * Describes one preset in the function list: a picture brush, caption, help text and a template
 * calibration function.
 */
using System.Windows.Media;

namespace Welnovel.Analytic31.UserControls.Controls.FunctionControls
{
    public class FunctionPresenter
    {
        public Brush Picture { get; private set; }
        public string Caption { get; private set; }
        public string Text { get; private set; }
        public Welnovel.Chromatogram.Model.CalibrationFunction Function { get; private set; }

        public FunctionPresenter(Color color, string caption, string text, Welnovel.Chromatogram.Model.CalibrationFunction calibrationFunction, Brush picture)
        {
            // When no picture brush is given, a solid brush of the given color is used.
            Picture = picture ?? new SolidColorBrush(color);
            Caption = caption;
            Text = text;
            Function = calibrationFunction;
        }
    }
}
