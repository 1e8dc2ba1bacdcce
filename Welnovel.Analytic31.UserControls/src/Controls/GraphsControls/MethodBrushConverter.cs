/*
 * Maps a binding value to a background brush: only a boxed true gets the pale green method brush,
 * and anything else, including false and null, gets white. Instance lazily creates one shared
 * converter on first access.
 */
using System;
using Welnovel.Controls.Common;
using System.Windows.Media;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    public class MethodBrushConverter : ValueConverter
    {
        private static MethodBrushConverter _instance;

        public static MethodBrushConverter Instance
        {
            get { return _instance ?? ( _instance = new MethodBrushConverter() ); }
        }

        private Brush MethodBrush = new SolidColorBrush( new Color() { A = 255, R = 220, G = 255, B = 220 } );
        private Brush ChromBrush = new SolidColorBrush( Colors.White );

        public override object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if ( !true.Equals( value ) )
                return ChromBrush;
            else
                return MethodBrush;
        }
    }
}
