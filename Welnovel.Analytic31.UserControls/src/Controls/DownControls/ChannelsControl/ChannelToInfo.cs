/*
 * Builds a multi-line summary of a PDA channel: wavelength, slice width, wave count and real
 * wavelength range. When suppression applies, each line is followed by its suppression counterpart
 * after '/'. It works as a single-value converter and as a multi-value converter that forwards its
 * first value. Non-PDA channels give '-' and non-channels give an empty string.
 */
#region references

using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using System.Linq;

#endregion

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
    public class ChannelToInfo : MultiValueConverter, IValueConverter
    {
        /// <summary>
        /// Label, separator and value. formatSuppresion adds '/' and the suppression value, as in
        /// 'Label = 254/360'.
        /// </summary>
        private const string formatTemp = "{0}{1}{2}";
        private const string formatSuppresion = "{0}{1}{2}/{3}";
        private const string eq = " = ";

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Rejected input gives an empty string. Otherwise only the first value is converted
            // and the rest are ignored.
            if (!MakeStandartCheck(values, 1))
            {
                return string.Empty;
            }
            return Convert(values.First(), targetType, parameter, culture);
        }

        /// <summary>
        /// Wavelength and width values in Convert go through DoubleValidationConverter with no
        /// explicit format.
        /// </summary>
        private string ToString(double value)
        {
            return DoubleValidationConverter.ToString(value, null);
        }

        /// <summary>
        /// Gives '' when suppression is off or the array is empty, '/250' for one wave and '/250 -
        /// 270' for several. Only the first and last elements are used.
        /// </summary>
        public string SuppresionWavesToString(double[] waves, bool isSuppresion)
        {
            if (!isSuppresion)
            {
                return string.Empty;
            }
            if (waves.Any())
            {
                return waves.Length == 1
                           ? "/" + waves.First().ToString()
                           : "/" + waves.First().ToString() + " - " + waves.Last().ToString();
            }
            return string.Empty;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var channel = value as Channel;
            if (channel == null)
            {
                return string.Empty;
            }
            var pdaSuppresionValue = channel.GetPDASuppresionValue();
            var pdaSuppresionWidth = channel.GetPDASuppresionWidth();
            var pdaSuppresionWaves = channel.GetPDASuppresionWaves();
            // Suppression counts only when both its wavelength and its width are numbers. A NaN in
            // either drops every '/' part below.
            bool isSuppresion = !double.IsNaN(pdaSuppresionValue) && !double.IsNaN(pdaSuppresionWidth);
            // Only the exact, case-sensitive string PDA produces details. Every other detector
            // type yields '-'.
            if (channel.DetectorType == "PDA")
            {
                var sb = new StringBuilder();
                if (isSuppresion)
                {
                    sb.AppendLine(string.Format(formatSuppresion,
                                                Resources.ChannelToInfo_Convert_Длина_волны, eq,
                                                ToString(channel.GetPDAValue()),
                                                ToString(channel.GetPDASuppresionValue())));
                }
                else
                {
                    sb.AppendLine(string.Format(formatTemp, Resources.ChannelToInfo_Convert_Длина_волны, eq,
                                                ToString(channel.GetPDAValue())));
                }

                if (isSuppresion)
                {
                    sb.AppendLine(string.Format(formatSuppresion,
                                                Resources.ChannelToInfo_Convert_Ширина_среза, eq,
                                                ToString(channel.GetPDAWidth()),
                                                ToString(channel.GetPDASuppresionWidth())));
                }
                else
                {
                    sb.AppendLine(string.Format(formatTemp, Resources.ChannelToInfo_Convert_Ширина_среза, eq,
                                                ToString(channel.GetPDAWidth())));
                }
                var waves = channel.GetPDAWaves();
                if (waves.Any())
                {
                    // With suppression the count reads waves/suppression waves, falling back to 1
                    // when there are no suppression waves. For example, 3 waves and no suppression
                    // waves give 'Label = 3/1'.
                    if (isSuppresion)
                    {
                        sb.AppendLine(string.Format(formatSuppresion,
                                                    Resources.ChannelToInfo_Convert_Количество, eq,
                                                    waves.Length, pdaSuppresionWaves.Any() ? pdaSuppresionWaves.Length : 1));
                    }
                    else
                    {
                        sb.AppendLine(string.Format(formatTemp,
                                                    Resources.ChannelToInfo_Convert_Количество, eq,
                                                    waves.Length));
                    }
                    // One wave prints its value alone. Several print first-last, so waves 250,
                    // 260, 270 give '250-270', and then the suppression range is appended.
                    if (waves.Length == 1)
                    {
                        string tmp = string.Format(formatTemp,
                                                   Resources.ChannelToInfo_Convert_Реальные_длины_волн, eq,
                                                   ToString(waves.First()));
                        tmp += SuppresionWavesToString(pdaSuppresionWaves, isSuppresion);
                        sb.AppendLine(tmp);
                    }
                    else
                    {
                        string tmp = string.Format("{0}{1}{2}-{3}",
                                                   Resources.ChannelToInfo_Convert_Реальные_длины_волн, eq,
                                                   ToString(waves.First()), ToString(waves.Last()));
                        tmp += SuppresionWavesToString(pdaSuppresionWaves, isSuppresion);
                        sb.AppendLine(tmp);
                    }
                }
                else
                {
                    // With no real waves the count is reported as 1.
                    if (isSuppresion)
                    {
                        sb.AppendLine(string.Format(formatSuppresion,
                                                    Resources.ChannelToInfo_Convert_Количество, eq,
                                                    1, pdaSuppresionWaves.Any() ? pdaSuppresionWaves.Length : 1));
                    }
                    else
                    {
                        sb.AppendLine(string.Format(formatTemp,
                                                    Resources.ChannelToInfo_Convert_Количество, eq,
                                                    1));
                    }
                }
                // Drops the two-character \r\n that AppendLine put after the last line, so the
                // text ends without a blank line. At least three lines are always appended before
                // this point.
                return sb.ToString(0, sb.Length - 2);
            }
            return "-";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way. A binding that writes back throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
