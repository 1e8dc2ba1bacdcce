using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace.UserControls
{
    public class SelectedItemToControl : IMultiValueConverter
    {
        #region Converter Members

        /// <summary>
        /// values[2] must be the DataGrid. The editor gets the sample info of every selected vial
        /// when two or more are selected, otherwise only the current item's.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;
            if (Common.IsNull(values))
                return result;
            if (values.Any(value => value == DependencyProperty.UnsetValue))
                return result;
            var dg = values[2] as DataGrid;
            if (dg == null)
                return result;

            var vial = dg.SelectedItem as Welnovel.Panel.Periphery.ASCommon.ASVial;

            var selectedVials = dg.SelectedItems.OfType<Welnovel.Panel.Periphery.ASCommon.ASVial>();

            var host = ASStatic.Host;

            if (Common.IsNull(host) || Common.IsNull(selectedVials) || Common.IsNull(vial))
                return result;

            //Если не выделен ни один элемент, а только редактируемый, или едителуемый элемент выделен, но не является выделенным,
            // (такое происходит, когда выделен, например, третий элемент и тыркнули в первый, то выделенные уже не перекрывают 
            // редактируемую ячейку)- 
            // то выделенными элементами перекрываем редактируемый элемент.
            if (selectedVials.Count() < 2)
                selectedVials = new[] {vial};
            return host.GetSampleEditor(selectedVials.Select(a => a.SampleInfo));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
