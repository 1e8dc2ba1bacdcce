using System;
using System.Globalization;
using System.Windows;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit
{
    public class TypeToSubsettingsVisibilityConverter : ValueConverter
    {
        static TypeToSubsettingsVisibilityConverter _instance;
        public static TypeToSubsettingsVisibilityConverter Instance
        {
            get { return _instance ?? (_instance = new TypeToSubsettingsVisibilityConverter()); }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Collapsed only for ProcessBySample (the copy of a sample's processing). Every other
            // type, including any added to the enum later, shows the sub-settings.
            switch ((GroupProcessingType)value)
            {
                case GroupProcessingType.ProcessBySample:
                    return Visibility.Collapsed;
                default:
                    return Visibility.Visible;                    
            }            
        }
    }
}
