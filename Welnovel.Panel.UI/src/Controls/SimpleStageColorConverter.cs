/*
 * Picks a fill color for an instrument stage. The stages are grouped into four color bands, and
 * any stage not listed stays white. Every RGB channel can then be darkened or lightened by a fixed
 * step, while alpha stays at 255. StageColorConverter reuses this class with both flags off.
 */
using System;
using System.Windows.Media;
using Welnovel.Panel.Common.Primitives;

namespace Welnovel.Panel.UI.Controls
{
    class SimpleStageColorConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Step taken from or added to each channel and clamped to 0..255. For example, 201 becomes
        /// 186 when darkened and 216 when lightened.
        /// </summary>
        private const byte Different = 15;

        public bool IsDark { get; set; }

        public bool IsLight { get; set; }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // A non-null value of any type other than InstrumentStage throws here on unboxing.
            var stage = (InstrumentStage) value;
            // Starting color, kept for any stage the switch does not list.
            var color = Color.FromArgb(255, 255, 255, 255);
            switch (stage)
            {
                case InstrumentStage.Off:
                    color = Color.FromArgb(255, 201, 236, 255);
                    break;
                case InstrumentStage.Attention:
                case InstrumentStage.Standby:
                    color = Color.FromArgb(255, 145, 204, 235);
                    break;
                case InstrumentStage.NotReady:
                case InstrumentStage.Ready:
                case InstrumentStage.Analysis:
                    color = Color.FromArgb(255, 103, 226, 140);
                    break;
                case InstrumentStage.Pending:
                case InstrumentStage.Prepare:
                case InstrumentStage.RampUp:
                case InstrumentStage.RampDown:
                case InstrumentStage.Aborting:
                case InstrumentStage.TemperatureNotControlled:
                case InstrumentStage.PostRun:
                    color = Color.FromArgb(255, 255, 174, 154);
                    break;
            }

            // With both flags set, darkening runs first and lightening then restores most
            // channels; only clamped ones differ. For example, 255 goes to 240 and back to 255,
            // while 5 goes to 0 and then to 15.
            if (IsDark)
            {
                color = Color.FromArgb(color.A, ToDark(color.R), ToDark(color.G), ToDark(color.B));
            }

            if (IsLight)
            {
                color = Color.FromArgb(color.A, ToLight(color.R), ToLight(color.G), ToLight(color.B));
            }

            return color;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }

        private static byte ToDark(byte channel)
        {
            // The subtraction is done in int, so Max clamps negative results before the cast back
            // to byte.
            return (byte)Math.Max(0, channel - Different);
        }

        private static byte ToLight(byte channel)
        {
            // The int addition lets Min cap the result at 255 before narrowing; without the cap,
            // 250 plus 15 would wrap to 9.
            return (byte)Math.Min(255, channel + Different);
        }
    }
}
