/*
 * Holds shared text for special numeric values, and shared converter instances that bindings can
 * reach through static properties. Each instance is built on first access and then reused.
 */
using System.Windows.Controls;

namespace Welnovel.Controls.Common
{
    /// <summary>
    /// These are public static fields rather than constants, so their text can be replaced at run
    /// time.
    /// </summary>
    public static class StringConst
    {
        public static string Nan = "-";
        public static string Infinity = "∞";
        public static string PositiveInfinity = "+∞";
        public static string NegativeInfinity = "-∞";
    }

    public static class Converters
    {
        private static UserControls.ValueTypeConverter _valueTypeConverter;
        private static UserControls.TextBlockConverter _textBlockConverter;

        /// <summary>
        /// The converter is created on first read and cached in the private field above.
        /// </summary>
        public static UserControls.ValueTypeConverter ValueTypeConverter {get { return _valueTypeConverter ?? (_valueTypeConverter = new UserControls.ValueTypeConverter()); }}

        public static UserControls.TextBlockConverter TextBlockConverter {get { return _textBlockConverter ?? (_textBlockConverter = new UserControls.TextBlockConverter()); }}

        /// <summary>
        /// These two forward to the singletons that the converter types expose themselves, rather
        /// than caching them here.
        /// </summary>
        public static BoolToVisibility BoolToVisibility { get { return BoolToVisibility.Instance; } }
        public static EnableConverter EnableConverter { get { return EnableConverter.Instance; } }

        private static IntToBoolConverter _intToBoolConverter;
        public static IntToBoolConverter IntToBoolConverter { get { return _intToBoolConverter ?? (_intToBoolConverter = new IntToBoolConverter()); } }
    }
}
