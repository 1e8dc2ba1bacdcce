/*
 * Holds the WPF binding converters and the static Converters class that hands out shared instances
 * of them to XAML. The static constructor registers resource managers with Enums, so enum text
 * shown through these converters can be localised. Each converter maps a bound value, and
 * sometimes its parameter, to a Visibility, brush, Thickness, GridLength, bool, visual or text. On
 * input they cannot use, most return Binding.DoNothing, which leaves the binding target with the
 * value it already had. Several classes also keep their own static Instance, and Converters may
 * hand out a different object than that Instance.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls;
using Welnovel.Analytic31.UserControls.Controls.FunctionControls;
using Welnovel.Analytic31.UserControls.Controls.LeftControlControls;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Welnovel.DataGridHelper;
using Orientation = System.Windows.Controls.Orientation;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.UserControls.Classes
{
    /// <summary>
    /// Lazily created shared converter instances for XAML; creation is not thread-synchronised, so
    /// two threads racing could each build one.
    /// </summary>
    public static class Converters
    {
        #region Static Fields

        /// <summary>
        /// Backing fields for the properties below; each stays null until its property is first
        /// read, and from then on that property returns the same object.
        /// </summary>
        private static FunctionToStr _functionToStr;
        private static GuiConverter _guiConverter;

        private static BrushToImage _brushToImage;

        private static BoolToNot _boolToNot;
        private static MultiBool _multiBool;
        private static ProcessConverter _processConverter;
        private static PropfileIdToString _propfileIdToString;
        private static MethodNameConverter _methodNameConverter;
        private static FormChannelName _formChannelName;
        private static ColorToBrush _colorToBrush;
        private static WidthToVisibility _widthToVisibility;
        private static LimitsTo _limitsTo;
        private static GridSizeConverter _gridSizeConverter;
        private static CalculationEventTypeToBrush _calculationEventTypeToBrush;
        private static ProgressToBool _progressToBool;
        private static ChromConverter _chromConverter;
        private static ObjToVisibility _objToVisibility;
        private static ObjToBool _objToBool;
        private static RadioEnumConverter _radioEnumConverter;
        private static LogPropertiesConverter _logPropertiesConverter;

        #endregion

        #region Constructors

        /// <summary>
        /// Registers resource managers once, before any converter is handed out, so enum names
        /// resolve to localised text.
        /// </summary>
        static Converters()
        {
            Enums.AddResourceManager(Resources.ResourceManager);
            // This manager is registered under a name key, unlike the other registrations around
            // it.
            Enums.AddResourceManager("Welnovel.Common.Controls", Welnovel.Controls.Common.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(Welnovel.DataGridHelper.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(CommonClasses.Properties.Resources.ResourceManager);
            // Orientation is a WPF enum, not one of this program's, so its display text is tied to
            // the CommonClasses resources through a type-specific registration.
            Enums.AddSystemResourceManager(typeof (Orientation), CommonClasses.Properties.Resources.ResourceManager);
        }

        #endregion

        #region Outside

        public static FunctionToStr FunctionToStr
        {
            get { return _functionToStr ?? (_functionToStr = new FunctionToStr()); }
        }

        public static UniversalEnumConverter EnumConverter
        {
            // Not cached here: every read returns whatever Enums.Converter holds at that moment.
            get { return Enums.Converter; }
        }

        public static GuiConverter GuiConverter
        {
            get { return _guiConverter ?? (_guiConverter = new GuiConverter()); }
        }

        public static BrushToImage BrushToImage
        {
            get { return _brushToImage ?? (_brushToImage = new BrushToImage()); }
        }

        public static StringToBrush StringToBrush
        {
            // Reuses the type's own Instance, so code that reads Converters.StringToBrush and code
            // that reads StringToBrush.Instance share one object.
            get { return Welnovel.Analytic31.UserControls.Classes.StringToBrush.Instance; }
        }

        public static BoolToVisibility BoolToVisibility
        {
            // Same pattern as StringToBrush: the library's own singleton is passed through and no
            // new converter is created.
            get { return Welnovel.Controls.Common.BoolToVisibility.Instance; }
        }

        public static BoolToNot BoolToNot
        {
            get { return _boolToNot ?? (_boolToNot = new BoolToNot()); }
        }

        public static MultiBool MultiBool
        {
            get { return _multiBool ?? (_multiBool = new MultiBool()); }
        }

        public static ProcessConverter ProcessConverter
        {
            get { return _processConverter ?? (_processConverter = new ProcessConverter()); }
        }

        public static PropfileIdToString PropfileIdToString
        {
            get { return _propfileIdToString ?? (_propfileIdToString = new PropfileIdToString()); }
        }

        public static MethodNameConverter MethodNameConverter
        {
            get { return _methodNameConverter ?? (_methodNameConverter = new MethodNameConverter()); }
        }

        public static FormChannelName FormChannelName
        {
            get { return _formChannelName ?? (_formChannelName = new FormChannelName()); }
        }

        public static ColorToBrush ColorToBrush
        {
            get { return _colorToBrush ?? (_colorToBrush = new ColorToBrush()); }
        }

        public static WidthToVisibility WidthToVisibility
        {
            get { return _widthToVisibility ?? (_widthToVisibility = new WidthToVisibility()); }
        }

        public static LimitsTo LimitsTo
        {
            get { return _limitsTo ?? (_limitsTo = new LimitsTo()); }
        }

        public static GridSizeConverter GridSizeConverter
        {
            get { return _gridSizeConverter ?? (_gridSizeConverter = new GridSizeConverter()); }
        }

        public static CalculationEventTypeToBrush CalculationEventTypeToBrush
        {
            get { return _calculationEventTypeToBrush ?? (_calculationEventTypeToBrush = new CalculationEventTypeToBrush()); }
        }

        public static ProgressToBool ProgressToBool
        {
            get { return _progressToBool ?? (_progressToBool = new ProgressToBool()); }
        }

        public static ChromConverter ChromConverter
        {
            get { return _chromConverter ?? (_chromConverter = new ChromConverter()); }
        }

        public static ObjToVisibility ObjToVisibility
        {
            get { return _objToVisibility ?? (_objToVisibility = new ObjToVisibility()); }
        }

        public static ObjToBool ObjToBool
        {
            get { return _objToBool ?? (_objToBool = new ObjToBool()); }
        }

        public static RadioEnumConverter RadioEnumConverter
        {
            // This creates its own object instead of returning RadioEnumConverter.Instance, so two
            // separate RadioEnumConverter objects can exist at once.
            get { return _radioEnumConverter ?? (_radioEnumConverter = new RadioEnumConverter()); }
        }

        public static LogPropertiesConverter LogPropertiesConverter
        {
            get { return _logPropertiesConverter ?? (_logPropertiesConverter = new LogPropertiesConverter()); }
        }

        #endregion
    }



    /// <summary>
    /// Binds a group of radio buttons to a single enum property. Convert reports whether a button's
    /// parameter equals the current value, and ConvertBack writes the checked button's parameter
    /// back to the source.
    /// </summary>
    public class RadioEnumConverter : ValueConverter
    {
        #region Static Fields

        private static RadioEnumConverter _instance;

        #endregion

        #region Свойства

        public static RadioEnumConverter Instance
        {
            get { return _instance ?? (_instance = new RadioEnumConverter()); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Both value and parameter are unboxed as int, so they must be boxed ints or int-based
        /// enums; other types throw.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing value or parameter leaves the target unchanged rather than unchecking the
            // button.
            if (value == null || parameter == null) return Binding.DoNothing;
            #region getEqual

            // The C# runtime lets a boxed enum be unboxed to its underlying int. For example,
            // value 2 with parameter 2 gives true, and value 2 with parameter 3 gives false.
            bool equal = ((int) value == (int) parameter);

            #region setDiffresult

            // A Visibility target gets Visible or Collapsed; a target of any other type receives
            // the bool.
            if (targetType == typeof (Visibility))
                return equal ? Visibility.Visible : Visibility.Collapsed;

            else

                return equal;

            

            #endregion

            #endregion
        }

        /// <summary>
        /// Unchecking yields no update, so only the checked radio button writes its parameter back.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            #region getValue

            // A null value throws when it is unboxed here.
            if (!(bool) value) return Binding.DoNothing;

            // The parameter object is passed back exactly as given, so the source property must
            // accept its type.
            return parameter;

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Maps whether a reference is null to Visibility and can share one Instance across bindings.
    /// </summary>
    public class ObjToVisibility : ValueConverter
    {
        #region Static Fields

        private static ObjToVisibility _instance;

        #endregion

        #region Свойства

        public static ObjToVisibility Instance
        {
            get { return _instance ?? (_instance = new ObjToVisibility()); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// With no parameter, null means Collapsed; any non-null parameter inverts, so null becomes
        /// Visible.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool bResult = (value == null);
            // Only whether the parameter is null matters; its value is never read, so even a
            // parameter of false inverts the result.
            if (parameter != null)
                bResult = !bResult;
            // For example, null with no parameter gives Collapsed, and an object with no parameter
            // gives Visible.
            return bResult ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }

    /// <summary>
    /// Has no Instance of its own, so XAML reaches it through Converters.ObjToBool.
    /// </summary>
    public class ObjToBool : ValueConverter
    {
        
        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-null parameter inverts the result, the same rule as in ObjToVisibility.
            bool bResult = (value != null);
            if (parameter != null)
                bResult = !bResult;
            return bResult;
        }

        #endregion
    }

    public class ProgressToBool : ValueConverter
    { 
        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null progress leaves the target unchanged instead of giving false.
            if (value == null) return Binding.DoNothing;
            var progress = (double) value;
            // Strictly above 100 is true, so exactly 100 gives false. The value must be a boxed
            // double.
            return progress > 100;
        }

        #endregion


    }

    public class CalculationEventTypeToBrush : ValueConverter
    {
        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return Binding.DoNothing;
            // The cast needs a boxed CalculationEventType; a value of any other type throws here,
            // since nothing catches it.
            var type = (CalculationEventType) value;
            switch (type)
            {
                case CalculationEventType.Stopped:
                    return Brushes.Black;
                case CalculationEventType.Pending:
                    return Brushes.DarkGoldenrod;
                case CalculationEventType.Error:
                    return Brushes.Red;
                default:
                    // Every other event type, including ones added later, shows as lime.
                    return Brushes.Lime;

            }
        }

        #endregion

    }

    public class WidthToVisibility : ValueConverter
    {
        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed int or float is not a double, so it leaves the target unchanged instead of
            // being converted.
            if (!(value is double)) return Binding.DoNothing;

            var d = (double) value;
            // Only an exact zero collapses; tiny non-zero widths stay visible.
            return d == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }

    /// <summary>
    /// Scales a bound double by the parameter and shapes the result to the target type. The
    /// multi-value form gates on a second value and then calls the single-value form.
    /// </summary>
    public class GuiConverter : MultiValueConverter, IValueConverter
    {
        #region Public Methods

        /// <summary>
        /// Behaviour depends on the binding target type. Failures are logged and leave the target
        /// unchanged.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // For Visibility the parameter is ignored: null gives Visible, and any non-null
                // value gives Collapsed.
                if (targetType == typeof (Visibility))
                    return value == null ? Visibility.Visible : Visibility.Collapsed;

                if (targetType == typeof (Thickness))
                {
                    Thickness parametr;
                    if (parameter is string)
                    {
                        var typedThikness = TypeDescriptor.GetConverter(typeof (Thickness));
                        // A string parameter is parsed in invariant culture, for example
                        // "1,2,1,2"; value 2 then gives Thickness(2,4,2,4).
                        parametr = (Thickness) typedThikness.ConvertFrom(null, CultureInfo.InvariantCulture, parameter);
                    }
                    else
                        parametr = (Thickness) parameter;

                    // The value must be a boxed double. An int throws here, is logged, and the
                    // target is left unchanged.
                    var dvalue = (double) value;
                    return new Thickness(dvalue*parametr.Left, dvalue*parametr.Top, dvalue*parametr.Right,
                        dvalue*parametr.Bottom);
                }

                // The parameter is either a double or a numeric string parsed in invariant
                // culture; value 3 and "1.5" give 4.5.
                var dresult = (double) value*
                              (parameter is double ? (double) parameter : Double.Parse(parameter as string, CultureInfo.InvariantCulture));

                // A negative product gives Auto and zero gives a zero length. For example, value
                // -1 with parameter "2" gives -2, which becomes Auto.
                if (targetType == typeof (GridLength))
                    return dresult < 0 ? GridLength.Auto : new GridLength(dresult);

                // Targets other than Visibility, Thickness and GridLength receive the plain
                // product as a double.
                return dresult;
            }
            catch (Exception e)
            {
              StaticLog.Log(e, false); 
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way use works, because any write-back through this converter throws.
            throw new NotImplementedException();
        }

        #endregion

        #region Реализация интерфейса IMultiValueConverter

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The second value only gates the conversion: it must be non-null, and the result
                // comes from the first value alone.
                if (!MakeStandartCheck(values, 2)) return Binding.DoNothing;
                // A null second value leaves the target unchanged even when the first value could
                // be converted.
                if (values[1] == null) return Binding.DoNothing;
                // The single-value Convert is virtual, so a subclass that overrides it changes
                // this path as well.
                return Convert(values[0], targetType, parameter, culture);
            }
            catch (Exception )
            {
              // Failures here are not logged, unlike those in the single-value Convert.
              return Binding.DoNothing; 
            }

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Turns a brush into a filled square visual, with the size taken from the parameter or from a
    /// second bound value.
    /// </summary>
    public class BrushToImage : MultiValueConverter, IValueConverter
    {
        #region Static Methods

        /// <summary>
        /// Wraps a brush in a centred square of side size*mult, for example 16*1.5 = 24; anything
        /// else leaves the target unchanged.
        /// </summary>
        public static object ConvertEx(object value, double size, double mult = 1.0)
        {
            var brush = value as Brush;
            // A Color or any other non-Brush value is rejected here; only Brush instances are
            // drawn.
            if (brush == null) return Binding.DoNothing;

            // A new Rectangle is built on every call, because a WPF element can have only one
            // visual parent and so cannot be shared between targets.
            var result = new Rectangle
                             {
                                 Fill = brush,
                                 Width = size*mult,
                                 Height = size*mult,
                                 VerticalAlignment = VerticalAlignment.Center,
                                 HorizontalAlignment = HorizontalAlignment.Center,
                             };

            return result;

        }

        #endregion

        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
            // The parameter must be a boxed double; a string such as "16" fails the cast and
            // results in DoNothing.
            return ConvertEx(value, (double) parameter, 1.0);
             }
            catch (Exception)
            {
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Write-back always sends null to the source.
            return null;
        }

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (!MakeStandartCheck(values, 2)) return Binding.DoNothing;
                // The second value scales the size and must be a boxed double; the string
                // parameter gives the base size.
                var n = (double) values[1];
                
                // A null or non-numeric parameter throws and the target is left unchanged. For
                // example, parameter "12" with a second value of 2.0 gives a 24 by 24 square.
                var size = Double.Parse(parameter as string, CultureInfo.InvariantCulture);


                return ConvertEx(values[0], size, n);

            }
            catch (Exception)
            {
                return Binding.DoNothing;
            }
        }

        #endregion
    }

    public class StringToBrush : ValueConverter
    {
        #region Static Fields

        private static StringToBrush _instance;

        #endregion

        #region Свойства

        public static StringToBrush Instance
        {
            get { return _instance ?? (_instance = new StringToBrush()); }
        }

        #endregion

        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string is passed on as null.
            return GuiUtils.ConvertToBrush(value as string);
        }

        #endregion
    }

    public class BoolToHiddenVisibility : ValueConverter
    {
        #region Static Fields

        private static BoolToHiddenVisibility _instance;

        #endregion

        #region Свойства

        public static BoolToHiddenVisibility Instance
        {
            get { return _instance ?? (_instance = new BoolToHiddenVisibility()); }
        }

        #endregion

        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-bool is treated as true when non-null; any non-null parameter inverts. False
            // hides but keeps the layout space.
            bool equal = value is bool ? (bool) value : (value != null);
            if (CommonClasses.Common.IsNotNull(parameter))
                equal = !equal;

            // For example, false with no parameter gives Hidden, and a non-null object with no
            // parameter gives Visible.
            return equal ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion
    }


    /// <summary>
    /// Implements IValueConverter directly, and ConvertBack matches Convert, so a two-way binding
    /// inverts in both directions.
    /// </summary>
    public class BoolToNot : IValueConverter
    {
        #region Static Fields

        private static BoolToNot _instance;

        #endregion

        #region Свойства

        public static BoolToNot Instance
        {
            get { return _instance ?? (_instance = new BoolToNot()); }
        }

        #endregion

        #region Реализация интерфейса IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and every non-bool value leave the target unchanged.
            if (!(value is bool)) return Binding.DoNothing;
            return !((bool) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool)) return Binding.DoNothing;
            return !((bool) value);
        }

        #endregion
    }

    public class MultiBool : MultiValueConverter
    {
        #region Public Methods

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (!MakeStandartCheck(values)) return Binding.DoNothing;

                // Starting from true makes this a logical AND across all values. For example,
                // true, true and false give false.
                bool result = true;
                foreach (var value in values)
                {
                    // Any non-bool value throws and results in DoNothing rather than false.
                    result &= (bool) value;
                }
                return result;

            }
            catch (Exception)
            {
                return Binding.DoNothing;

            }
        }

        #endregion
    }

    public class FormChannelName : MultiValueConverter
    {
        #region Public Methods

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The second value is optional; without it, or when it is empty, only the prefix is
            // returned, for example "A" plus "B" becomes "A | B".
            if (!MakeStandartCheck(values, 1)) return Binding.DoNothing;
            var prefix = CommonClasses.Common.IsNull(values[0]) ? string.Empty : values[0].ToString();
            // A second value that is not a string counts as missing. For example, a boxed int as
            // the second value leaves only the prefix.
            var postfix = (values.Length == 1) ? null : values[1] as string;

            if (string.IsNullOrEmpty(postfix)) return prefix;

            // An empty prefix still gets the separator; an empty prefix with "B" gives " | B".
            return string.Format("{0} | {1}", prefix, postfix);
        }

        #endregion
    }

    public class ColorToBrush : ValueConverter
    {
        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Color)) return Binding.DoNothing;

            // Each conversion creates a new brush, so targets never share a brush instance.
            return new SolidColorBrush((Color) value);
        }

        #endregion
    }

    /// <summary>
    /// Looks up display text for enum values in this assembly's resources.
    /// </summary>
    internal class ResourceEnumConverter : EnumConverter
    {
        #region Конструкторы

        public ResourceEnumConverter(Type type) : base(type)
        {
        }

        #endregion

        #region Public Methods

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
                                         Type destinationType)
        {
            // Starting from an empty string means a non-enum value, or a target other than string,
            // skips the lookup and goes straight to the base converter.
            var s = string.Empty;
            // Looks up "TypeName_Value", for example "Orientation_Horizontal"; with no entry it
            // falls back to the base enum text.
            if (value is Enum && destinationType == typeof (string))
                s = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);

            if (!string.IsNullOrEmpty(s)) return s;

            // The base EnumConverter produces the enum's own name.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion
    }

    public class PropfileIdToString : ValueConverter
    {
        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string becomes null and comes back as null.
            return Convert(value as string);
        }

        public string Convert(string id)
        {
            // The stored marker id is shown as the localised default profile name; other ids pass
            // through unchanged.
            if (id == "#DefaultProfile") return DataGridProfiles.DefaultProfileName;
            return id;
        }

        #endregion
    }

    public class MethodNameConverter : ValueConverter
    {
        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string is passed on as null, which falls through to the
            // no-method text whenever the lookup returns nothing.
            return Convert(value as string);
        }

        public string Convert(string value)
        {
            var res = FileDataUtils.GetShortNameFromProviderInfo(value);
            if (!string.IsNullOrEmpty(res)) return res;

            // An empty or unreadable provider info shows the localised no-method text.
            return Resources.MethodNameConverter_Convert_Нет_метода;
        } 

        #endregion


    }

    /// <summary>
    /// The radio-button pattern used for the ViewType enum.
    /// </summary>
    public class ViewTypeConverter : ValueConverter
    {
        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return Binding.DoNothing;
            // Value and parameter must both be boxed ViewType; a null parameter throws here.
            return ((ViewType) value) == (ViewType) parameter;
        }

        /// <summary>
        /// Returns the parameter on write-back; unchecking yields no update.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only false is rejected: a null value is not equal to false, so it falls through and
            // returns the parameter.
            if (parameter == null || false.Equals(value)) return Binding.DoNothing;
            // A parameter that is not a ViewType throws here.
            return (ViewType) parameter;

        }

        #endregion


    }

    /// <summary>
    /// Tests whether a flags value shares any bit with the parameter mask, for showing or hiding an
    /// element.
    /// </summary>
    public class EnumFlagsTo : ValueConverter
    {
        #region Static Fields

        private static EnumFlagsTo _instance;

        #endregion

        #region Свойства

        public static EnumFlagsTo Instance
        {
            get { return _instance ?? (_instance = new EnumFlagsTo()); }
        }

        #endregion

        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            #region getEqual

            if ((value == null) || (parameter == null)) return Binding.DoNothing;
            var paramVal = (int) parameter;
            var enumVal = (int) value;
            // True if the masks share any bit; for example 6 & 2 = 2 gives true. A value of 0
            // never matches.
            bool equal = (paramVal & enumVal) > 0;

            #endregion

            #region setDiffresult

            // A Visibility target gets Visible or Collapsed; any other target type receives the
            // bool.
            if (targetType == typeof (Visibility))
                return equal ? Visibility.Visible : Visibility.Collapsed;

            return equal;

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Zeroes a grid length when the flags value shares no bit with the parameter mask.
    /// </summary>
    public class EnumFlagsToLimit : ValueConverter
    {
        #region Static Fields

        private static EnumFlagsToLimit _instance;

        #endregion

        #region Свойства

        public static EnumFlagsToLimit Instance
        {
            get { return _instance ?? (_instance = new EnumFlagsToLimit()); }
        }

        #endregion

        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            #region getEqual

            if ((value == null) || (parameter == null)) return Binding.DoNothing;
            var paramVal = (int) parameter;
            var enumVal = (int) value;
            // For example, value 4 with parameter 3 gives 4 & 3 = 0, which counts as no match.
            bool equal = (paramVal & enumVal) > 0;

            #endregion

            #region setDiffresult

            // On a match the limit is left as it is; otherwise the length is forced to zero.
            if (equal) return Binding.DoNothing;
            // This is an absolute length of zero pixels, which collapses the row or column.
            return new GridLength(0.0); 

            #endregion
        }

        #endregion
    }

    public class GridSizeConverter : ValueConverter
    {
        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return Binding.DoNothing;
            // The parameter is scaled by Gui.Mult. When value equals Mult the scaled amount itself
            // is returned, otherwise it is subtracted; for example Mult 1.5 and parameter 10 give
            // 100 - 15 = 85.
            var paramValue = ((parameter is double) ? (double) parameter
                : Double.Parse((string) parameter, CultureInfo.InvariantCulture));
            var val = paramValue*UserControlClasses.Gui.Mult;
            // The value must be a boxed double; any other type throws.
            var d = (double) value;
            return Utils.IsSame(d, UserControlClasses.Gui.Mult, double.Epsilon) ? val : d - val;
        }

        #endregion
    }

    /// <summary>
    /// Builds one line of text from a LogProperty: its name, and its old and new values.
    /// </summary>
    public class LogPropertiesConverter : IValueConverter
    {
        #region Constants, Static Fields

        /// <summary>
        /// Read once, when the class is first used, so later changes to the resource culture do not
        /// change this text.
        /// </summary>
        private static string Changed = Resources.LogPropertiesConverter_Changed_Изменено;

        #endregion

        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var prop = value as LogProperty;
            // A value that is not a LogProperty leaves the target unchanged.
            if (prop == null) return Binding.DoNothing;
            // Values holding XML documents are too long to show, so only a changed marker is
            // given.
            if (prop.OldValue.StartsWith("<?xml version") || prop.NewValue.StartsWith("<?xml version"))

                return string.Format("{0}: {1}", prop.Name, Changed);

            // "\0" marks a missing value: with neither side present only the name is shown, with
            // no old value only the new one.
            if (prop.OldValue == "\0")
                return prop.NewValue == "\0"
                           ? prop.Name
                           : string.Format("{0}: {1}", prop.Name, prop.NewValue);

            // For example, name "Width", old "1" and new "2" give "Width: 1 -> 2". When only the
            // new value is "\0", it is printed as it stands.
            return string.Format("{0}: {1} -> {2}", prop.Name, prop.OldValue, prop.NewValue);

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This converter works only one way; any write-back throws.
            throw new NotImplementedException();
        }

        #endregion


    }
}
