/*
 * Supplies WPF value converters that turn a GroupProcessingType into a caption, a Visibility or
 * bool, a tab header or a selected index for the settings editor's XAML. Each converter exposes a
 * lazily created shared Instance, so bindings can reuse one object. All of them cast the bound
 * value directly, so the binding source must hold a GroupProcessingType, or any Enum for the first
 * converter. The IValueConverter ones throw from ConvertBack and fit only one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit
{
    public class GroupProcessingSettingsTypeConverter : ValueConverter
    {
        static GroupProcessingSettingsTypeConverter _instance;
        public static GroupProcessingSettingsTypeConverter Instance
        {
            get { return _instance ?? (_instance = new GroupProcessingSettingsTypeConverter()); }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Produces "<resource caption>: <localized type name>", with the type name taken from
            // the shared EnumConverter; a value that is not an Enum makes the cast throw.
            return string.Format("{0}: {1}", Resources.GroupProcessingSettingsTypeConverter_Convert_Параметры,
                                 UserControls.Classes.Converters.EnumConverter.Convert((Enum)value));
        }
    }

    public class GroupProcessingTypeTo : ValueConverter
    {
        static GroupProcessingTypeTo _instance;
        public static GroupProcessingTypeTo Instance
        {
            get { return _instance ?? (_instance = new GroupProcessingTypeTo()); }
        }

        /// <summary>
        /// Visible for the process-by-sample, passport-from-sample and create-method types. Any non-null parameter
        /// inverts the result. A bool target gets a bool; every other target gets a Visibility.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = (GroupProcessingType)value;
            // For example Report gives false here, so it yields Collapsed, or Visible when any
            // parameter is passed.
            var visible = (type == GroupProcessingType.ProcessBySample) || 
                	      (type == GroupProcessingType.SetupPassportFieldSample) || 
                	       type == GroupProcessingType.CreateMethod;
            if (parameter!=null)
                visible = !visible;
            if (targetType == typeof(bool))
                return visible;
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

    }

    /// <summary>
    /// Shows an element only for CreateMethod and Report, the two types for which TabHeader has a
    /// header and SelectedIndexConverter leaves the index alone. Unlike GroupProcessingTypeTo, a
    /// non-null parameter does not invert the result but forces Collapsed for every type.
    /// </summary>
    public class GroupProcessingVisible: IValueConverter
    {
        static GroupProcessingVisible _instance;
        public static GroupProcessingVisible Instance
        {
            get { return _instance ?? (_instance = new GroupProcessingVisible()); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = (GroupProcessingType)value;
            if (parameter==null)
                               {
                                if (type == GroupProcessingType.CreateMethod || type == GroupProcessingType.Report)
                                {
                                    return Visibility.Visible;
                                }
                                return Visibility.Collapsed;
                               }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        
    }

    /// <summary>
    /// Gives a header string only for CreateMethod and Report; every other type gets an empty
    /// string, matching the types GroupProcessingVisible collapses when no parameter is passed.
    /// </summary>
    public class TabHeader:IValueConverter
    {
        private static TabHeader _instance;
        public static TabHeader Instance
        {
            get { return _instance ?? (_instance = new TabHeader()); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = (GroupProcessingType)value;
            switch(type)
            {
                case GroupProcessingType.CreateMethod:
                    return Resources.GroupProcessSettingsEdit_Уровни;
                case GroupProcessingType.Report:
                    return Resources.TabHeader_Convert_Отчёт;
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// For CreateMethod and Report it returns Binding.DoNothing, which keeps whatever index the
    /// target already has; for every other type it forces the index to 0.
    /// </summary>
    public class SelectedIndexConverter:IValueConverter
    {
        private static SelectedIndexConverter _instance;
        public static SelectedIndexConverter Instance
        {
            get { return _instance ?? (_instance = new SelectedIndexConverter()); }
        }



        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = (GroupProcessingType)value;
            switch (type)
            {
                case GroupProcessingType.CreateMethod:
                case GroupProcessingType.Report:
                    return Binding.DoNothing;
                default:
                    return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
