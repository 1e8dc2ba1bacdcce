/*
 * Holds the NavigationButtons code-behind, which only loads its markup, and value converters for
 * bindings: two multi-value converters turning flag arrays into Visibility and one turning a
 * Visibility into a bool. The multi-value converters expose a shared Instance created on first
 * access.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.UpMenuControls.SubControls
{
    /// <summary>
    /// Interaction logic for NavigationButtons.xaml
    /// </summary>
    public partial class NavigationButtons
    {
        public NavigationButtons()
        {
            InitializeComponent();
        }
    }

    public class ReturnToLastConverter : Welnovel.Controls.Common.MultiValueConverter
    {
        private static ReturnToLastConverter _instance;
        public static ReturnToLastConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new ReturnToLastConverter());
            }

        }
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Collapsed when the base check rejects the values. values[0] and values[1] must be
            // bools; a cast failure is logged and also collapses. Without a third value the name
            // defaults to a non-empty literal, so {true, true} alone gives Visible.
            if (!MakeStandartCheck(values)) return Visibility.Collapsed;
            try
            {
                var isSyncWithActiveConnection = (bool)values[0];
                var inRecord = (bool)values[1];
                var chromatogramName = (values.Length > 2) ? values[2] as string : "Mulder";
                return CanReturnToLastView(isSyncWithActiveConnection, inRecord, chromatogramName) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Welnovel.Analytic31.CommonClasses.StaticLog.Log(ex, false);
                return Visibility.Collapsed;
            }
        }

        public bool CanReturnToLastView(bool isSyncWithActiveConnection, bool inRecord, string chromatogramName)
        {
            // Visible only when synced with the active connection, inside a record, and the name
            // is not null or empty.
            return isSyncWithActiveConnection && (inRecord && !string.IsNullOrEmpty(chromatogramName));
        }
    }

    public class VisibilityToBoolean : Welnovel.Controls.Common.ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Visible maps to true and every other Visibility to false; any non-null parameter
            // inverts the result.
            var result = (Visibility)value == Visibility.Visible;
            if (parameter != null)
                result = !result;
            return result;
        }
    }
    public class MoveToRecordConverter : Welnovel.Controls.Common.MultiValueConverter
    {
        private static MoveToRecordConverter _instance;
        public static MoveToRecordConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new MoveToRecordConverter());
            }

        }
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!MakeStandartCheck(values, 2)) return Visibility.Collapsed;
            // After the base check (called with 2), only values[1] decides visibility; values[0]
            // is not read.
            return (bool)values[1] ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
