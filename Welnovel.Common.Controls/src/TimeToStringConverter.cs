/*
 * Formats a count of seconds as clock text for display bindings, leaving out the day and hour
 * parts when they are zero. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public class TimeToStringConverter: IValueConverter
    {
        public const int MinSec = 60;
        public const int HourSec = 3600;
        public const int DaySec = 86400;

        /// <summary>
        /// Negative input gives a dash. For example, 90061 seconds is 1 day, 1 hour, 1 minute and 1
        /// second, giving "1 01:01:01"; 3725 gives "1:02:05"; 65 gives "01:05".
        /// </summary>
        public static string SecondsToString(int seconds)
        {
            if (seconds < 0)
                return "-";

            int days = seconds / DaySec;
            seconds = seconds - days * DaySec;
            int hours = seconds / HourSec;
            seconds = seconds - hours * HourSec;
            int min = seconds / MinSec;
            int sec = seconds % MinSec;

            if (days > 0) 
                return string.Format("{0} {1:00}:{2:00}:{3:00}", days, hours, min, sec);
            
            if (hours > 0) 
                return string.Format("{0}:{1:00}:{2:00}", hours, min, sec);

            return string.Format("{0:00}:{1:00}", min, sec);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any failure, such as a value that is not a boxed int, returns the text "Time error"
            // instead of throwing.
            try
            {
                return SecondsToString((int)value);
            }
            catch (Exception)
            {
                return "Time error";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
