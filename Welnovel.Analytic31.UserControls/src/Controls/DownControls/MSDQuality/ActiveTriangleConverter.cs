/*
 * Passes values through unchanged in the forward direction. On the way back, it refuses to push
 * the value to the source while no grid or no grid items are attached. Instance is one lazily
 * created shared object, so a DataGrid assigned to it is seen by every binding that uses Instance.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.MSDQuality
{
    public class ActiveTriangleConverter : ValueConverter
    {
        /// <summary>
        /// Must be set, with an ItemsSource, before ConvertBack returns anything but
        /// Binding.DoNothing.
        /// </summary>
        public DataGrid DataGrid { get; set; }

        public static ActiveTriangleConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new ActiveTriangleConverter());
            }
        }
        private static ActiveTriangleConverter _instance;

        public override object Convert(object value,
                                       Type targetType,
                                       object parameter,
                                       CultureInfo culture)
        {
            return value;
        }
        
        public override object ConvertBack(object value,
                                    Type targetType,
                                    object parameter,
                                    CultureInfo culture)
        {
            if(DataGrid==null)
            {
                // Binding.DoNothing leaves the source property untouched instead of writing null
                // back.
                return Binding.DoNothing;
            }

            if(DataGrid.ItemsSource==null)
            {
                return Binding.DoNothing;
            }

            return value;
        }

        public ActiveTriangleConverter()
        {
        }
    }
}
