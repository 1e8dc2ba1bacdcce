/*
 * Value converters for the components table: a string to a visibility, a chromatogram peak to its
 * wrapper in a supplied collection and back, and a formula to the last of its lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;
using CultureInfo = System.Globalization.CultureInfo;
using Peak = Welnovel.Chromatogram.Model.Peak;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ComponentsTableContols {

    public class StringToVisibility : ValueConverter {

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Null, empty or non-string values all give Collapsed, so the element also leaves the
            // layout.
            return string.IsNullOrEmpty(value as string) 
                ? System.Windows.Visibility.Collapsed 
                : System.Windows.Visibility.Visible;
        }
    }

    /// <summary>
    /// Конвертер из вспомагательного класса хроматограммы с элементом <see cref="Peak"/> в своё значение.
    /// </summary>
    public class ExternalItemToPeak : ValueConverter {
        /// <summary>
        /// The wrappers that Convert searches; until it is set, every conversion yields null.
        /// </summary>
        public IEnumerable<ExternalItemWrapper<Peak>> Collection { get; 
            set; }
        public ComponentsViewType ViewType { get; set; }

        

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            //Collection может быть не задано, так как свойство ItemsSource задается позже, чем загружается Xaml
            if(Collection == null) return null;
            //Вспомогательный класс попиков хроматограммы
            var peak = value as Peak;
            if(peak == null) return null;

            // In the OnlyComponents view, peaks that are not permanent get no wrapper, so they
            // convert to null.
            if(ViewType == ComponentsViewType.OnlyComponents && !peak.IsPermanent) return null;

            // The first wrapper whose ExternalItem equals the peak under the == operator wins; if
            // none does, the result is null.
            return Collection.FirstOrDefault(a => a.ExternalItem == peak);
        }

        /// <summary>
        /// Unwraps the wrapper back to its peak; any other value gives null.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            var item = value as ExternalItemWrapper<Peak>;
            if(item == null) return null;
            return item.ExternalItem;
        }
    }

    public class FormulaToText : ValueConverter {
        private static FormulaToText _instance;
        public static FormulaToText Instance {
            get { return _instance ?? (_instance = new FormulaToText()); }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            string f = value as string;
            // A non-empty string is reduced to the last entry that Utils.SplitLines returns for
            // it.
            if(!string.IsNullOrEmpty(f)) return Utils.SplitLines(f).LastOrDefault();
            // A null, empty or non-string input comes back unchanged, and a non-string comes back
            // as null.
            return f;
        }
    }
}
