/*
 * Turns a license object into what the about window shows for it: a status or expiry text, a row
 * height, or a highlight brush. The binding's target type picks the kind of output. The converter
 * parameter switches the text between a short form and a longer one. Each conversion verifies the
 * license again through the license manager.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.AboutDialogM.Properties;
using Welnovel.Cryptography;

namespace Welnovel.Analytic3.UserControls
{
    /// <summary>
    /// Конвертер лицензии в текст срока действия, высоту строки или цвет
    /// </summary>
    public class LicenseToDate : IValueConverter
    {
        /// <summary>
        /// Date part of the latest DateTime after conversion to UTC, set once in the static
        /// constructor.
        /// </summary>
        public static readonly DateTime MaxDate;
        static LicenseToDate()
        {
            var ticks = DateTime.MaxValue;
            ticks = ticks.ToUniversalTime();
            MaxDate = ticks.Date;
        }
        public Brush Red = new SolidColorBrush(Colors.Red);
        public Brush Transperent = new SolidColorBrush(Colors.Transparent);
        #region Сравнение

        /// <summary>
        /// Compares two byte arrays element by element. It returns false when either array is null,
        /// so two nulls are not the same, and false when the lengths differ. For example {1,2} and
        /// {1,2} give true, while {1,2} and {1,3} give false.
        /// </summary>
        public bool Same(byte[] ar1, byte[] ar2)
        {
            if (ar1 == null)
            {
                return false;
            }
            if (ar2 == null)
            {
                return false;
            }
            if (ar1.Length != ar2.Length)
            {
                return false;
            }

            return !ar1.Where((t, i) => !(t  == ar2[i])).Any();
        }
        #endregion

        /// <summary>
        /// With no parameter the bare text is returned, and any non-null parameter prefixes it with
        /// the license-expires caption.
        /// </summary>
        private object GetText(object parameter, string text)
        {
            return parameter == null ? text : Resources.LicenseToDate_LicenseExpires + text;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var license = value as License;
            // Null or non-license input gives an empty string whatever the target type, including
            // height and brush targets.
            if (license == null)
            {
                return string.Empty;
            }
            var verify = Welnovel.Cryptography.LicenseManager.Verify(license);

            if (targetType == typeof(string))
            {
                switch (verify)
                {

                    case LicenseError.None:
                        // A non-zero day count means a time-limited license, so the end date is
                        // the start date plus Days, printed as dd.MM.yyyy. For example, Days of 30
                        // prints the day 30 days after Date. Zero days means the license has no
                        // end date.
                        if (license.Days != 0)
                        {
                            return GetText(parameter, license.Date.AddDays(license.Days).ToString("dd.MM.yyyy"));
                        }
                        return parameter == null ? Resources.LicenseToDate_Forever : string.Empty;
                    case LicenseError.Missed:
                        return parameter == null ? Resources.LicenseToDate_NotFound : string.Empty;

                    case LicenseError.Hardware:
                        return parameter == null ? Resources.LicenseToDate_AnotherComp : Resources.LicenseToDate_LicenseError;

                    case LicenseError.Signature:
                        return parameter == null ? Resources.LicenseToDate_WrongKey : Resources.LicenseToDate_LicenseError;

                    case LicenseError.Expired:

                        return parameter == null ? Resources.LicenseToDate_Ended : Resources.LicenseToDate_EndedFull;

                    default:
                        return Resources.LicenseToDate_UnlnownError;
                }
            }

            if (targetType == typeof(GridLength))
            {
                // Only a valid license with no day limit collapses the row to zero height. Every
                // other state shows the row at auto height so the status or error stays visible.
                var gridLengthHide = new GridLength(0);
                var gridLengthVisible = new GridLength(1, GridUnitType.Auto);
                switch (verify)
                {

                    case LicenseError.None:
                        return license.Days == 0 ? gridLengthHide : gridLengthVisible;
                    case LicenseError.Missed:
                        return gridLengthVisible;
                    case LicenseError.Hardware:
                        return gridLengthVisible;
                    case LicenseError.Signature:
                        return gridLengthVisible;
                    case LicenseError.Expired:
                        return gridLengthVisible;
                    default:
                        return gridLengthVisible;
                }
            }

            // Any other target type gets a brush, which is transparent when the license verifies
            // and red otherwise.
            return verify == LicenseError.None ? Transperent : Red;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse conversion leaves the source value untouched.
            return Binding.DoNothing;
        }
    }
}
