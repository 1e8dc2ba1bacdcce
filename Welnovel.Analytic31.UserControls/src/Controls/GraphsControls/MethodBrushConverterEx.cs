/*
 * Picks a background from two bound values: the pale green method brush only when the first value
 * is true and the second is false, otherwise white. For example (true, true) or (null, false) both
 * give white. At least two values must be supplied.
 */
using System;
using Welnovel.Controls.Common;
using System.Windows.Media;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    public class MethodBrushConverterEx : MultiValueConverter
    {
        private static MethodBrushConverterEx _instance;

        public static MethodBrushConverterEx Instance
        {
            get { return _instance ?? ( _instance = new MethodBrushConverterEx() ); }
        }

        private Brush MethodBrush = new SolidColorBrush( new Color() { A = 255, R = 220, G = 255, B = 220 } );
        private Brush ChromBrush = new SolidColorBrush( Colors.White );

        public override object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if ( !true.Equals( values[ 0 ] ) || !false.Equals( values[ 1 ] ) )
                return ChromBrush;
            else
                return MethodBrush;
        }
    }
}
