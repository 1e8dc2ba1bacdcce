/*
 * Gathers the program's shared static helpers. Most are write-once delegate slots: the host fills
 * them to supply the license check, enum registration, report template paths, the log file name,
 * global communication, impersonation, file mutexes, project names, chromatogram loading and enum
 * captions, and each calling method has a fallback for an empty slot. Formula text runs from
 * FormulaCalculate through FormulaPrepareEx, which swaps each {path} placeholder for a property
 * value, sets x, y and z from the leading lines and evaluates the last line; Calculate instead
 * compiles C# source at runtime and caches it by text. The rest are chromatogram, peak,
 * conversion, range, string, file, registry, mutex and version-check utilities.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Welnovel.A4MSD.SearchResult;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Microsoft.CSharp;
using Microsoft.Win32;

namespace Welnovel.Analytic31.CommonClasses
{
    using Process = System.Diagnostics.Process;
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    /// <summary>
    /// Statoc class with utility routiness
    /// </summary>
    /// 
    [Localizable(false)]
    public static class Utils
    {
        #region CheckLicense

        /// <summary>
        /// Stays null until the host assigns CheckLicenseDelegate; CheckLicense reads it on every
        /// call.
        /// </summary>
        private static Func<string, string, bool> _checkLicenseDelegate;

        /// <summary>
        /// A delegate to check the license
        /// </summary>
        public static Func<string, string, bool> CheckLicenseDelegate
        {
            get { return _checkLicenseDelegate; }
            set
            {
                // The slot is write-once: once it holds a non-null delegate, any later assignment
                // throws, even of null or the same delegate. Assigning while it is still null just
                // replaces the value.
                if (_checkLicenseDelegate != null)
                {
                    throw new Analytic31Exception("CheckLicenseDelegate");
                }
                _checkLicenseDelegate = value;
            }
        }

        /// <summary>
        /// A method to check the license
        /// </summary>
        public static bool CheckLicense(string productName, string productText)
        {
            var ready = CheckLicenseDelegate;
            // With no delegate installed every license check returns false, so anything gated on
            // it stays off until the host sets the slot.
            return ready != null && ready(productName, productText);
        }

        #endregion

        #region RegisterEnum

        /// <summary>
        /// Backing field for RegisterEnumDelegate; stays null until the host sets it.
        /// </summary>
        private static Action<Type, string[]> _registerEnumTemplate;

        /// <summary>
        /// A delegate to register an enumeration
        /// </summary>
        public static Action<Type, string[]> RegisterEnumDelegate
        {
            get { return _registerEnumTemplate; }
            set
            {
                // Same write-once rule as the other delegate slots: an assignment after a non-null
                // value throws.
                if (_registerEnumTemplate != null)
                {
                    throw new Analytic31Exception("RegisterEnumDelegate");
                }
                _registerEnumTemplate = value;
            }
        }

        /// <summary>
        /// A method to register an enumeration
        /// </summary>
        public static void RegisterEnum(Type type, params string[] values)
        {
            var ready = RegisterEnumDelegate;
            // Without an installed delegate, registration does nothing and raises no error, so
            // values registered before the host sets the slot are not replayed later.
            if (ready != null)
            {
                ready(type, values);
            }
        }

        #endregion

        /// <summary>
        /// A file name prefix
        /// </summary>
        public const string FilePrefix = "file:";

        /// <summary>
        /// The version of the program
        /// </summary>
        public static string Version { get; set; }

        /// <summary>
        /// Each byte becomes "0x" plus two lowercase hex digits followed by a space, so the text
        /// ends with a space: {1, 255} gives "0x01 0xff ". Null and empty arrays get the markers
        /// "(null)" and "[]" instead.
        /// </summary>
        public static string ToHex(this byte[] ar)
        {
            if (ar == null)
            {
                return "(null)";
            }
            if (ar.Length == 0)
            {
                return "[]";
            }

            var sb = new StringBuilder();
            foreach (var b in ar)
            {
                sb.Append(ToHex(b));
                sb.Append(" ");
            }
            return sb.ToString();
        }

        public static bool IsTrueEnum<T>(this int value)
        {
            // True only if value equals a declared member of T. The boxed enum values are unboxed
            // to Int32, so T must be an enum whose underlying type is int. A combination of flags
            // that is not itself declared gives false: 3 for members 1 and 2 fails.
            return (System.Enum.GetValues(typeof(T)).Cast<Int32>().Contains(value));
        }

        /// <summary>
        /// Replaces every occurrence once (no rescan); null or empty text comes back as it is.
        /// </summary>
        public static string ReplaceEx(this string source, string oldValue, string newValue)
        {
            return string.IsNullOrEmpty(source) ? source : source.Replace(oldValue, newValue);
        }

        /// <summary>
        /// Applies func to a value that is not null; a null value gives the result's default.
        /// </summary>
        public static TResult Yield<T, TResult>(this T value, Func<T, TResult> func) where T : class
        {
            // func is never called with null, so it needs no null check of its own.
            return value == null ? default(TResult) : func(value);
        }

        public static T GetTrueEnumValue<T>(int value, T defValue)
        {
            // Returns value as T only when it matches a declared member; for an enum with members
            // 0 and 1, the value 5 returns defValue.
            if (IsTrueEnum<T>(value))
            {
                return (T)(object)value;
            }

            return defValue;
        }

        /// <summary>
        /// Same layout as ToHex without the "0x" prefix: {1, 255} gives "01 ff ", with the trailing
        /// space.
        /// </summary>
        public static string ToHexShort(this byte[] ar)
        {
            if (ar == null)
            {
                return "(null)";
            }
            if (ar.Length == 0)
            {
                return "[]";
            }

            var sb = new StringBuilder();
            foreach (var b in ar)
            {
                sb.Append(ToHexShort(b));
                sb.Append(" ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// A method to exchange two variables
        /// </summary>
        public static void Exchange<T>(ref T obj1, ref T obj2)
        {
            var temp = obj1;
            obj1 = obj2;
            obj2 = temp;
        }

        [Localizable(false)]
        public static string ToHex(this byte value)
        {
            // Two lowercase digits: 10 gives "0x0a".
            return string.Format("0x{0:x2}", value);
        }

        public static string ToHexShort(this byte value)
        {
            return string.Format("{0:x2}", value);
        }

        public static string ToHex(this ushort value)
        {
            // Unlike the byte overloads this one uses four uppercase digits: 10 gives "0x000A".
            return string.Format("0x{0:X4}", value);
        }

        #region PlannerExtesionPath & ReportTemplatesPath

        public static string GetPlannerExtensionPath(string extensionId)
        {
            // The planner folder is the Instruments\Planner folder under Analytic3DataPath.Root. A
            // null or empty id returns that folder; otherwise the id becomes a subfolder.
            // Path.Combine lets a rooted id replace the whole path.
            var path = Path.Combine(Analytic3DataPath.Root, @"Instruments\Planner");
            if (!string.IsNullOrEmpty(extensionId))
            {
                path = Path.Combine(path, extensionId);
            }
            return path;
        }

        /// <summary>
        /// Backing field for ReportTemplateDelegate; write-once like the other slots.
        /// </summary>
        private static Func<string, string> _reportTemplateDelegate;

        /// <summary>
        /// A delegate to find out the path to reports templates
        /// </summary>
        public static Func<string, string> ReportTemplateDelegate
        {
            get { return _reportTemplateDelegate; }
            set
            {
                if (_reportTemplateDelegate != null)
                {
                    throw new Analytic31Exception("ReportTemplateDelegate");
                }
                _reportTemplateDelegate = value;
            }
        }

        /// <summary>
        /// A method to find out the path to reports templates
        /// </summary>
        public static string GetReportTemplatesPath(string application)
        {
            var ready = ReportTemplateDelegate;
            // Returns null when no delegate is installed, so callers must handle a missing
            // templates path.
            return ready != null ? ready(application) : null;
        }

        #endregion

        #region LoggerFileName

        /// <summary>
        /// Backing field for LoggerFileNameDelegate; write-once like the other slots.
        /// </summary>
        private static Func<string> _loggerFileNameDelegate;

        public static Func<string> LoggerFileNameDelegate
        {
            get { return _loggerFileNameDelegate; }
            set
            {
                if (_loggerFileNameDelegate != null)
                {
                    // An assignment after a non-null value throws, as in the other slots.
                    throw new Analytic31Exception("LoggerFileNameDelegate");
                }
                _loggerFileNameDelegate = value;
            }
        }

        public static string GetLoggerFileName()
        {
            var ready = LoggerFileNameDelegate;
            // Null when the host has not supplied a log file name.
            return ready != null ? ready() : null;
        }

        #endregion 

        #region Add New Report Template
        /// <summary>
        /// Adds new report template or replaces the template with the same name
        /// </summary>
        public static void TryAddTemplate(this PluginData data, string name, byte[] template, string defaultSettings)
        {
            // Every existing template with the same name is removed (ordinal, case-sensitive
            // match). ToList takes a snapshot first so the collection is not changed while the
            // query is still enumerating it.
            foreach (var structure in data.ReportTemplates.Where(a => a.Name == name).ToList())
            {
                data.ReportTemplates.Remove(structure);
            }
            // The new template goes to index 0, so it comes before all the others in
            // ReportTemplates.
            data.ReportTemplates.Insert(0, new ReportTemplate(name, template) { DefaultSettings = defaultSettings });
        }
        #endregion

        #region Global Communication

        /// <summary>
        /// Backing field for GlobalCommunicationDelegate; write-once like the other slots.
        /// </summary>
        private static Func<IGlobalCommunication> _globalCommunicationDelegate;

        /// <summary>
        /// A delegate to create the global communication object
        /// </summary>
        public static Func<IGlobalCommunication> GlobalCommunicationDelegate
        {
            get { return _globalCommunicationDelegate; }
            set
            {
                if (_globalCommunicationDelegate != null)
                {
                    throw new Analytic31Exception("GlobalCommunicationDelegate");
                }
                _globalCommunicationDelegate = value;
            }
        }

        /// <summary>
        /// A method to create the global communication object
        /// </summary>
        public static IGlobalCommunication CreateGlobalCommunication()
        {
            var ready = GlobalCommunicationDelegate;
            // Each call invokes the factory again, so callers get whatever it returns each time;
            // with no factory they get null.
            return ready != null ? ready() : null;
        }

        #endregion

        #region Impersonate

        /// <summary>
        /// Backing field for ImpersonateDelegate; write-once like the other slots.
        /// </summary>
        private static Func<IDisposable> _impersonateDelegate;

        public static Func<IDisposable> ImpersonateDelegate
        {
            get
            {
                return _impersonateDelegate;
            }
            set
            {
                if (_impersonateDelegate != null)
                {
                    throw new Analytic31Exception("ImpersonateDelegate");
                }
                _impersonateDelegate = value;
            }
        }

        public static IDisposable TryImpersonate()
        {
            // Unlike the other slots, a missing impersonation delegate is an error: the call
            // throws instead of returning a fallback. The caller owns the returned IDisposable.
            var ready = ImpersonateDelegate;
            if (ready == null)
            {
                throw new Analytic31Exception("Делегат имперсонализации не задан");
            }
            return ready();
        }

        /// <summary>
        /// Its Dispose does nothing except write an error entry to the log.
        /// </summary>
        class FakeDispose : IDisposable
        {
            public void Dispose()
            {
                StaticLog.LogError("Fake Dispose");
            }
        }

        #endregion

        /// <summary>
        /// The delimiter of strings of array
        /// </summary>
        public const char Delimiter = '\t';

        /// <summary>
        /// Type name placed in AllowedTypes. It and AllowedTypes are mutable public statics, so
        /// reassigning either changes what every later Copy call transfers.
        /// </summary>
        public static string Array = "System.Array";
        /// <summary>
        /// Copy compares each source property's PropertyType.FullName with these strings exactly,
        /// so nullable types and other types not named here are skipped.
        /// </summary>
        public static string[] AllowedTypes = new[]{
                "System.Int32", "System.UInt32", "System.Enum", "System.Byte", 
                "System.Int16", "System.UInt16", "System.Int64", "System.UInt64", 
                "System.Single", "System.Double", "System.Boolean", "System.String", 
                "System.Windows.Media.Color", "System.DateTime", Array, 
        };

        /// <summary>
        /// Copies the properties from one object to the properties of another
        /// </summary>
        /// <param name="source">A object with the original properties</param>
        /// <param name="dest">А recipient object</param>
        public static void Copy(object source, object dest)
        {
            // Type.GetProperties returns the public properties, and values are transferred as they
            // are, so strings and other reference values end up shared between the two objects.
            var infoSource = source.GetType().GetProperties();
            var infoDest = dest.GetType().GetProperties();
            foreach (var info in infoSource)
            {
                // The filter uses the source property's type; the destination property's type is
                // not checked here.
                if (!AllowedTypes.Contains(info.PropertyType.FullName))
                {
                    continue;
                }
                // Properties are matched by name only; a source property with no namesake on dest
                // is skipped.
                var t = infoDest.FirstOrDefault(a => a.Name == info.Name);
                if (t == null)
                {
                    continue;
                }
                // A failed transfer, such as a read-only destination or a type mismatch, is logged
                // and skipped, so the remaining properties are still copied.
                try
                {
                    t.SetValue(dest, info.GetValue(source, null), null);
                }
                catch (Exception e)
                {
                    StaticLog.Log(e);
                }
            }
        }


        #region Converting Methods

        public static string ToString(PercentValue percentValue)
        {
            // Uses invariant culture: the value gets two decimals and the percent up to two
            // significant digits, so Value 12.3 and Percent 5 give "12.30 ± 5%".
            return String.Format(CultureInfo.InvariantCulture, "{0:F2} ± {1:G2}%", percentValue.Value, percentValue.Percent);
        }

        public static string ToString(Enum val)
        {
            // The text comes from whatever TypeConverter is registered for the enum's type; the
            // stock EnumConverter returns the member name.
            var converter = TypeDescriptor.GetConverter(val.GetType());
            if (converter != null)
            {
                return converter.ConvertToString(val);
            }
            return null;
        }

        /// <summary>
        /// Converts seconds to the string with indication of hour minutes and seconds
        /// </summary>
        /// <param name="sec">The number of seconds</param>
        /// <returns>Формат строки: hh:mm:ss</returns>
        public static string SecToString(int sec)
        {
            // 3725 seconds give "01:02:05". Counts of a day or more get a day part, so 90000 gives
            // "1.01:00:00".
            return TimeToString(TimeSpan.FromSeconds(sec));
        }

        /// <summary>
        /// Converts the TimeSpan to string with indication of the day (if exists), hours, minutes and seconds.
        /// Format: [d.]hh:mm:ss
        /// </summary>
        public static string TimeToString(TimeSpan timeSpan)
        {
            // TimeSpan.ToString() uses the constant "c" format, so fractions show up when present:
            // 1.5 seconds gives "00:00:01.5000000".
            return timeSpan.ToString();
        }

        #endregion

        /// <summary>
        /// A method to compare real numbers
        /// </summary>
        public static bool IsSame(this double val1, double val2, double epsilon = double.Epsilon)
        {
            // The comparison is strict. With the default epsilon, double.Epsilon, only a
            // difference of exactly zero passes, so the default is exact equality. NaN and equal
            // infinities give false because their difference is NaN.
            return Math.Abs(val1 - val2) < epsilon;
        }

        /// <summary>
        /// A method to seek for the property path by the value of its type
        /// </summary>
        /// <param name="obj">The object of the nested properties</param>
        /// <typeparam name="T">The type of the object of the searched property</typeparam>
        /// <returns>The path to object or null</returns>
        public static string FindObjectPath<T>(this object obj)
        {
            // Depth-first search through public properties for an object of type T. A match at the
            // top gives "", a deeper match gives a path such as ".Items[2].Name", and no match
            // gives null. Properties are tried in the order GetProperties returns them, and the
            // first match wins.
            if (obj == null)
            {
                return null;
            }
            if (obj is T)
            {
                return String.Empty;
            }
            // Strings are leaves: they are neither searched as char sequences nor walked through
            // their properties.
            if (obj is string)
            {
                return null;
            }

            foreach (var info in obj.GetType().GetProperties())
            {
                var value = info.GetValue(obj, null);
                // Collections are walked by position, and the index of the matching element goes
                // into the path in square brackets.
                if (!(value is string) && value is IEnumerable)
                {
                    var arr = (IEnumerable)value;
                    var i = 0;
                    foreach (var o in arr)
                    {
                        var p = FindObjectPath<T>(o);
                        if (p != null)
                        {
                            // A match inside the third element of Items, found on that element's
                            // Name property, gives ".Items[2].Name".
                            return String.Format(".{0}[{1}]{2}", info.Name, i, p);
                        }
                        ++i;
                    }
                }
                else
                {
                    // For a property that is not a collection, the search descends into its value
                    // and puts the property name in front of the inner path.
                    var p = FindObjectPath<T>(info.GetValue(obj, null));
                    if (p != null)
                    {
                        return String.Format(".{0}{1}", info.Name, p);
                    }
                }
            }
            return null;
        }

        [Localizable(false)]
        public static bool IsSame(this string val1, string val2)
        {
            // Invariant culture, ignoring case: "ABC" equals "abc", two nulls are equal, and null
            // does not equal "".
            return string.Equals(val1, val2, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsSame(byte[] ar1, byte[] ar2)
        {
            // Null on either side, even on both, gives false, unlike the string overload.
            if (ar1 == null || ar2 == null)
            {
                return false;
            }
            if (ar1.Length != ar2.Length)
            {
                return false;
            }
            // Element-wise comparison by index; the length check above ensures ar2[i] exists.
            return !ar1.Where((t, i) => t != ar2[i]).Any();
        }

        private static void MakeMinMax<T>(ref T min, ref T max) where T : IComparable
        {
            // Leaves the bounds alone when max is strictly greater than min. Otherwise it swaps
            // them, so equal bounds are swapped too, with no effect.
            if (max.CompareTo(min) > 0)
            {
                return;
            }

            var buf = min;
            min = max;
            max = buf;
        }

        /// <summary>
        /// Checks whether the value is in the specified interval
        /// </summary>
        /// <typeparam name="T">type must be compared</typeparam>
        /// <param name="value">Значение для проверки</param>
        /// <param name="min">Left border of the interval</param>
        /// <param name="max">Right border of the interval</param>
        /// <returns>True, if the value lays in the interval; in other case False</returns>
        public static bool InRange<T>(this T value, T min, T max) where T : IComparable
        {
            // The bounds may come in either order and are inclusive: 5.InRange(10, 1) is true
            // because the bounds become 1..10. Only this method's own copies of min and max are
            // reordered.
            MakeMinMax(ref min, ref max);
            return (value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0);
        }

        /// <summary>
        /// Check whether the value equals to one of the specified values
        /// </summary>
        /// <typeparam name="T">type must be compared</typeparam>
        /// <param name="value">Значение для проверки</param>
        /// <param name="args">The list of checking values</param>
        /// <returns>True, if the value coincides with one of the list</returns>
        public static bool In<T>(this T value, params T[] args) where T : IComparable
        {
            // Uses each argument's CompareTo; an empty args list gives false.
            return args.Any(a => a.CompareTo(value) == 0);
        }

        /// <summary>
        /// Returns the value, если it lays in the specified interval; otherwise, returns the nearest border
        /// </summary>
        /// <typeparam name="T">type must be compared</typeparam>
        /// <param name="value">Значение, которое надо вернуть, если оно попадает под проверку на попадание в интервал</param>
        /// <param name="min">Left border of the interval</param>
        /// <param name="max">Right border of the interval</param>
        /// <returns>The value or border</returns>
        public static T MakeInRange<T>(this T value, T min, T max) where T : IComparable
        {
            // Clamps to the reordered bounds: 15.MakeInRange(10, 0) gives 10, and
            // -3.MakeInRange(0, 10) gives 0.
            MakeMinMax(ref min, ref max);
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            if (value.CompareTo(max) > 0)
            {
                return max;
            }
            return value;
        }

        /// <summary>
        /// Convert object to type T or calls function without parameters and returns default(T) if it is impossible
        /// </summary>
        /// <typeparam name="T">type of the result</typeparam>
        /// <param name="obj">object to convert</param>
        /// <returns>object of T type or default(T) if it is impossible</returns>
        public static T Cast<T>(object obj)
        {
            if (obj is T)
            {
                return (T)obj;
            }
            // A stored Func<T> is treated as a lazy value and invoked on every call. Null or any
            // other type gives default(T).
            if (obj is Func<T>)
            {
                return ((Func<T>)obj)();
            }
            return default(T);
        }

        /// <summary>
        /// Создание единой строки из списка строк.
        /// Отдельные строки разделяются символом табуляции.
        /// </summary>
        /// <param name="list">Список строк</param>
        /// <returns>Строка с разделителем</returns>
        public static string ToString(List<string> list)
        {
            // Every item is followed by a tab, including the last: ["a", "b"] gives "a\tb\t".
            // ToList drops empty pieces, so the trailing tab does not come back as an item, but
            // empty strings in the list are lost as well.
            var sb = new StringBuilder();
            foreach (var s in list)
            {
                sb.Append(s);
                sb.Append(Delimiter);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Создаёт список имён элементов по строке с разделителями
        /// </summary>
        /// <param name="elements">Строка с именами элементов, разделёнными символом табуляции</param>
        /// <returns>Список с именами элементов</returns>
        public static List<string> ToList(string elements)
        {
            if (string.IsNullOrEmpty(elements))
            {
                return new List<string>();
            }
            // "a\t\tb\t" gives ["a", "b"]; empty pieces between or after tabs are dropped.
            return elements.Split(Delimiter).Where(a => !string.IsNullOrEmpty(a)).ToList();
        }

        #region Array Methods

        /// <summary>
        /// Converts an array to the string using the comma as the delimiter
        /// </summary>
        /// <param name="elements">Array of items</param>
        /// <param name="delimiter">Delimiter</param>
        /// <param name="converter">The function converting elements of type T to string</param>
        /// <returns>The string</returns>
        public static string ArrayToString<T>(IEnumerable<T> elements, string delimiter = @", ", Func<T, string> converter = null)
        {
            if (converter == null)
            {
                // The default converter calls each element's own ToString.
                converter = a => a.ToString();
            }
            var sb = new StringBuilder();
            foreach (var val in elements)
            {
                sb.Append(converter(val));
                sb.Append(delimiter);
            }
            // The trailing delimiter is cut off: [1, 2, 3] gives "1, 2, 3". When the whole text is
            // no longer than one delimiter, as with an empty sequence or a single element that
            // converts to "", the result is empty.
            if (sb.Length <= delimiter.Length)
            {
                return string.Empty;
            }
            return sb.ToString(0, sb.Length - delimiter.Length);
        }

        #endregion

        #region Initialization of Communication Objects

        /// <summary>
        /// Backing field for FileMutexDelegate; write-once like the other slots.
        /// </summary>
        private static Func<bool, string, Mutex> _fileMutexDelegate;

        /// <summary>
        /// A delegate to initialize a Mutex object
        /// </summary>
        public static Func<bool, string, Mutex> FileMutexDelegate
        {
            get { return _fileMutexDelegate; }
            set
            {
                if (_fileMutexDelegate != null)
                {
                    throw new Analytic31Exception("FileMutexDelegate");
                }
                _fileMutexDelegate = value;
            }
        }

        static Mutex CallFileMutexDelegate(bool initiallyOwned, string name)
        {
            var ready = FileMutexDelegate;
            // Without a delegate the name is ignored and an unnamed local mutex is created, which
            // other processes and other calls cannot see. The only caller passes initiallyOwned as
            // false.
            return ready != null ? ready(initiallyOwned, name) : new Mutex(false);
        }

        /// <summary>
        /// Returns a new SpeedMeter on every call.
        /// </summary>
        public static SpeedMeter CreateSpeedMeter()
        {
            return new SpeedMeter();
        }

        /// <summary>
        /// Backslashes become underscores because a backslash in a mutex name selects a kernel
        /// namespace such as Global\. So "C:\data\a.txt" becomes "C:_data_a.txt". noMutexGenerator
        /// skips the delegate and always creates a named system mutex.
        /// </summary>
        public static Mutex CreateFileMutex(this string fileName, bool noMutexGenerator = false)
        {
            if (noMutexGenerator)
            {
                return new Mutex(false, fileName.Replace(@"\", "_"));
            }
            return CallFileMutexDelegate(false, fileName.Replace(@"\", "_"));
        }

        public static bool GetAccess(string fileName, Action action)
        {
            Mutex mutex = null;
            try
            {
                mutex = CreateFileMutex(fileName);
                // Waits at most one second; on timeout it returns false without running action.
                if (!mutex.WaitOne(1000))
                {
                    return false;
                }
                action();
            }
            catch (Exception err)
            {
                // An exception from action, or an AbandonedMutexException from WaitOne, is logged
                // and gives false.
                StaticLog.Log(err);
                return false;
            }
            finally
            {
                if (mutex != null)
                {
                    try
                    {
                        // Release failures are swallowed so they cannot replace the method's
                        // result.
                        mutex.ReleaseMutex();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return true;
        }

        #endregion

        #region Directories

        public static void CreateHiddenDirectory(string path)
        {
            var d = new DirectoryInfo(path);
            // An existing directory is left as it is, and its attributes are not changed.
            if (d.Exists)
            {
                return;
            }
            d.Create();
            // Refresh is needed because DirectoryInfo keeps the state it read before Create.
            // Without it, Attributes would be read from the directory as it was before it existed.
            d.Refresh();
            // Only the final directory is hidden; parent folders that Create made along the way
            // keep their normal attributes.
            d.Attributes = d.Attributes | FileAttributes.Hidden;
        }

        #region Removal of Invalid Chars in File and Directory Names

        /// <summary>
        /// Converts invalid symbols of file's name to valid
        /// </summary>
        /// <param name="fileName">The file name</param>
        /// <returns>A valid file name</returns>
        public static string MakeFileNameValid(string fileName)
        {
            // Each invalid character becomes "-": "a:b?.txt" gives "a-b-.txt".
            return RepaceInvalidChars(fileName, Path.GetInvalidFileNameChars());
        }

        /// <summary>
        /// Converts invalid symbols of a directory name to valid
        /// </summary>
        /// <param name="dirName">The directory name</param>
        /// <returns>A valid directory name</returns>
        public static string MakeDirectoryNameValid(string dirName)
        {
            // Path.GetInvalidPathChars is a much smaller set than the file-name set; separators
            // such as the backslash are kept.
            return RepaceInvalidChars(dirName, Path.GetInvalidPathChars());
        }

        private static string RepaceInvalidChars(string value, char[] chars)
        {
            var sb = new StringBuilder();
            // Each character is replaced one for one, so the result has the same length as the
            // input.
            for (var i = 0; i < value.Length; i++)
            {
                var chr = value[i];
                if (chars.Any(a => a == chr))
                {
                    sb.Append("-");
                }
                else
                {
                    sb.Append(chr);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gets the path to the directory with configuration files
        /// </summary>
        /// <param name="lastName">The group name</param>
        /// <returns>The path to the directory with configuration files</returns>
        public static string GetConfigDirectory(string lastName)
        {
            // The group name is cleaned before being combined with Common.RootFolder.
            return Path.Combine(Common.RootFolder, MakeDirectoryNameValid(lastName));
        }

        #endregion

        #endregion

        #region Project Name

        /// <summary>
        /// Gets a project name by a provider string
        /// </summary>
        public static string GetProjectName(string providerString)
        {
            // Without a delegate the provider string itself serves as the project name.
            return ProviderStringToProjectNameDelegate == null ? providerString : ProviderStringToProjectNameDelegate(providerString);
        }

        /// <summary>
        /// Backing field for ProviderStringToProjectNameDelegate; write-once like the other slots.
        /// </summary>
        private static Func<string, string> _providerStringToProjectNameDelegate;

        /// <summary>
        /// Gets a project name by a provider string
        /// </summary>
        public static Func<string, string> ProviderStringToProjectNameDelegate
        {
            get { return _providerStringToProjectNameDelegate; }
            set
            {
                if (_providerStringToProjectNameDelegate != null)
                {
                    throw new Analytic31Exception("ProviderStringToProjectNameDelegate");
                }
                _providerStringToProjectNameDelegate = value;
            }
        }

        #endregion

        public static ChromatogramPackage LoadChromatogram(string id)
        {
            // Null when no loader delegate has been installed.
            return Analytic31ChromatogramLoaderDelegate == null ? null : Analytic31ChromatogramLoaderDelegate(id);
        }

        /// <summary>
        /// Backing field for Analytic31ChromatogramLoaderDelegate; write-once like the other slots.
        /// </summary>
        private static Func<string, ChromatogramPackage> _analytic31ChromatogramLoaderDelegate;

        public static Func<string, ChromatogramPackage> Analytic31ChromatogramLoaderDelegate
        {
            get
            {
                return _analytic31ChromatogramLoaderDelegate;
            }
            set
            {
                if (_analytic31ChromatogramLoaderDelegate != null)
                {
                    throw new Analytic31Exception("Analytic31ChromatogramLoaderDelegate");
                }
                _analytic31ChromatogramLoaderDelegate = value;
            }
        }

        #region Calculate Formula

        private static CSharpCodeProvider _codeProvider;
        public static CSharpCodeProvider CodeProvider
        {
            get
            {
                // Created on first use and reused for every later compilation in Calculate.
                return _codeProvider ?? (_codeProvider = new CSharpCodeProvider());
            }
        }

        /// <summary>
        /// Compiled evaluators keyed by the exact formula text, so texts that differ only in
        /// spacing get separate entries.
        /// </summary>
        private static Dictionary<string, Func<object, object, double>> _dicCache;

        private static Dictionary<string, Func<object, object, double>> DicCache
        {
            get
            {
                return _dicCache ?? (_dicCache = new Dictionary<string, Func<object, object, double>>());
            }
        }

        /// <summary>
        /// Консольный режим.
        /// </summary>
        public static bool IsConsole { get; set; }

        /// <summary>
        /// Очистка кэша
        /// </summary>
        public static void CalculateClearCahe(bool force = false)
        {
            // Clears the cache only when forced or when it holds more than 100 entries, so calling
            // it often is cheap.
            if (force || DicCache.Count > 100)
            {
                DicCache.Clear();
            }
        }

        public static void FormulaCalculate(ChromatogramPackage package, int count, CalculateFormulaParams fParams = null)
        {
            if (fParams == null)
            {
                fParams = new CalculateFormulaParams();
            }
            var cIndexes = new List<int>();
            var pIndexes = new List<int>();

            // Formula slots are numbered 0 to 9. fParams decides which slots are computed for the
            // chromatogram and which for peaks.
            for (var i = 0; i < 10; ++i)
            {
                if (fParams.IsCalcChromatogram(i))
                {
                    cIndexes.Add(i);
                }
                if (fParams.IsCalcPeak(i))
                {
                    pIndexes.Add(i);
                }
            }

            // The whole pass runs count times over package.Chromatogram; a count of 0 computes
            // nothing.
            for (var i = 0; i < count; ++i)
            {
                var chrm = package.Chromatogram;
                foreach (var n in cIndexes)
                {
                    var formula = fParams.GetFormula(n);
                    if (string.IsNullOrEmpty(formula))
                    {
                        chrm.FormulaResult[n] = 0;
                    }
                    else
                    {
                        // Chromatogram formulas come from fParams and are resolved with the
                        // package as root object and the chromatogram as current object.
                        var opn = FormulaPrepareEx(package, chrm, formula);
                        chrm.FormulaResult[n] = opn.IsEmptyFormula ? 0 : opn.ToDouble();
                    }
                }

                // Only integrable channels get peak formulas computed.
                foreach (var chanel in package.Chromatogram.Channels.Where(a => a.IsIntegrable))
                {
                    //Формулы
                    foreach (Peak peak in chanel.Peaks)
                    {
                        // Checked once per peak, before its formula slots.
                        fParams.SafeCheckCancel();
                        foreach (var n in pIndexes)
                        {
                            // Peak formula text comes from each peak's own Formula array, not from
                            // fParams.
                            var formula = peak.Formula[n];
                            if (string.IsNullOrEmpty(formula))
                            {
                                peak.FormulaResult[n] = 0;
                            }
                            else
                            {
                                // Here the peak is the current object, so "{.X}" placeholders
                                // refer to the peak's properties.
                                var opn = FormulaPrepareEx(package, peak, formula);
                                peak.FormulaResult[n] = opn.IsEmptyFormula ? 0 : opn.ToDouble();
                            }
                        }
                    } //Цикл пиков
                } // Цикл по каналам
            }
        }

        public static double Calculate(string inToEval, object rootObject, object currentObject, out string error)
        {
            Func<object, object, double> func;
            // On a cache hit, nothing is compiled and the cached evaluator is called directly.
            if (!DicCache.TryGetValue(inToEval, out func))
            {
                var cp = CreateDefaultCompilerParameters();
                // Any occurrence of "return", even inside a longer word, makes the text go in as
                // statements. Otherwise it is wrapped as one expression: "pow(2,3)+pi" becomes
                // "return (pow(2,3)+pi);", giving 8 plus π. Inside the code, package is rootObject
                // cast to ChromatogramPackage, and ln is the natural logarithm while log is base
                // 10.
                var multiLine = inToEval.Contains("return");

                var entireFormula =
                        @"using System;
                        using System.Collections.Generic;
                        using System.Linq;
                        using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;
                        namespace Evaluator
                        { 
	                        public class CreatedEvaluator
	                        { 
		                        public double GetResult(object rootObject, object currentObject)
		                        { 
                                      var package=rootObject as ChromatogramPackage;" + (multiLine
                           ? inToEval
                           : "			                        return (" + inToEval + "); ") +
                                   @"		}  
		 
		                        public double sin( double inD )         { return Math.Sin( inD ); }
		                        public double cos( double inD )         { return Math.Cos( inD ); }
		                        public double tan( double inD )         { return Math.Tan( inD ); }
		                        public double asin( double inD )        { return Math.Asin( inD ); }
		                        public double acos( double inD )        { return Math.Acos( inD ); }
		                        public double atan( double inD )        { return Math.Atan( inD ); }
		                        public double pow( double inA, double inB )     { return Math.Pow( inA, inB ); }
		                        public double exp( double inD )         { return Math.Exp( inD ); }
		                        public double ln( double inD )          { return Math.Log( inD ); }
		                        public double log( double inD )         { return Math.Log10( inD ); }
		                        public double pi { get{ return Math.PI; } }
	                        } 
                        }";

                // Compiles in memory with the references from CreateDefaultCompilerParameters;
                // each new formula text produces a new assembly.
                var results = CodeProvider.CompileAssemblyFromSource(cp, new[] { entireFormula });

                //made a error report
                if (results.Errors.HasErrors)
                {
                    // Every compiler entry is listed in the message. A failed text is not cached,
                    // so it is compiled again on each call and returns NaN each time.
                    var sb = new StringBuilder();

                    sb.Append("Error Calculating: ");
                    foreach (CompilerError err in results.Errors)
                    {
                        sb.AppendLine(err.ErrorText);
                    }

                    error = sb.ToString();
                    return Double.NaN;
                }
                error = null;

                var a = results.CompiledAssembly;
                var createdEvaluator = a.CreateInstance("Evaluator.CreatedEvaluator");
                var mi = createdEvaluator.GetType().GetMethod("GetResult");
                // The evaluator is called through reflection, so an exception thrown inside the
                // formula arrives wrapped in TargetInvocationException. It is not caught here.
                func = (root, obj) => (double)mi.Invoke(createdEvaluator, new[] { root, obj });
                DicCache[inToEval] = func;
            }
            else
            {
                // A cache hit always reports no error, because only texts that compiled are
                // stored.
                error = null;
            }

            return func(rootObject, currentObject);
        }

        public static CompilerParameters CreateDefaultCompilerParameters()
        {
            // Builds an in-memory library. The generated code references framework assemblies by
            // name, plus the chromatogram model and this library from Paths.ExePath so it can use
            // ChromatogramPackage.
            var parameters = new CompilerParameters
            {
                GenerateExecutable = false,
                GenerateInMemory = true,
                ReferencedAssemblies =
                {
                    "System.dll", "System.Xml.dll", "System.Xml.Linq.dll", "System.Core.dll", @"System.Data.dll", @"System.Data.DataSetExtensions.dll",
                    "System.Xaml.dll", "Microsoft.CSharp.dll", "System.ComponentModel.Composition.dll", @"WPF\\WindowsBase.dll",
                    @"WPF\\PresentationCore.dll", Path.Combine(Paths.ExePath, @"Welnovel.Chromatogram.Model.dll"), Path.Combine(Paths.ExePath, @"Welnovel.Analytic31.CommonClasses.dll")
                }
            };
            // Mono's compiler finds WindowsBase beside it and has no PresentationCore.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Remove matches the exact strings added above, so the two lists must keep
                // identical text.
                parameters.ReferencedAssemblies.Remove(@"WPF\\WindowsBase.dll");
                parameters.ReferencedAssemblies.Remove(@"WPF\\PresentationCore.dll");
                parameters.ReferencedAssemblies.Add("WindowsBase.dll");
            }
            return parameters;
        }

        #endregion

        #region Peak Points

        public static PlainCollection<Peak> GetPlainCollection(this Chromatogram chromatogram, Func<Channel, object> channelConverter = null)
        {
            if (channelConverter == null)
            {
                // By default the channel itself is passed along with its peaks.
                channelConverter = a => a;
            }
            var result = new PlainCollection<Peak>();
            // A null chromatogram gives an empty collection, not null.
            if (chromatogram == null)
            {
                return result;
            }
            // Peaks of non-integrable channels are left out.
            foreach (var chanel in chromatogram.Channels.Where(a => a.IsIntegrable))
            {
                result.AddCollection(chanel.Peaks, channelConverter(chanel));
            }
            return result;
        }

        public static void SetAllPurpose(this ChromatogramPackage package, ChromatogramPurpose purpose)
        {
            if (package == null)
            {
                return;
            }
            foreach (var chrm in package.AllChromatograms)
            {
                // The current purpose is stored before it is overwritten so that RestorePurpose
                // can put it back; the two calls are meant to be paired.
                chrm.StorePurpose();
                // Covers every chromatogram in AllChromatograms; a null package does nothing.
                chrm.SilentSetPurpose(purpose);
            }
        }

        public static void RestorePurpose(this ChromatogramPackage package)
        {
            if (package == null)
            {
                return;
            }
            foreach (var chrm in package.AllChromatograms)
            {
                // Restores the purpose that SetAllPurpose stored for each chromatogram.
                chrm.RestorePurpose();
            }
        }

        #endregion

        public static IEnumerable<ResultPeak> GetResult(this Chromatogram chromatogram, bool calcGroup, bool calcMidle)
        {
            if (chromatogram == null)
            {
                // A null chromatogram gives null, not an empty sequence.
                return null;
            }
            // Group mode gives one result per PeakTuple group, with no channel. Otherwise it gives
            // one result per channel peak, and calcMidle keeps only permanent peaks. calcMidle
            // also picks Calculation2 instead of Calculation as the result's calculation.
            var peaks = calcGroup
                                   ? PeakTuple.Groups(chromatogram).Select(peak => new ResultPeak(peak, null, calcMidle ? peak.Calculation2 : peak.Calculation)).ToArray()
                                   : chromatogram.Channels.SelectMany(channel => channel.Peaks, (channel, peak) => new { channel, peak })
                                       .Where(a => !calcMidle || (calcMidle && a.peak.IsPermanent))
                                       .Select(a => new ResultPeak(a.peak, a.channel, calcMidle ? a.peak.Calculation2 : a.peak.Calculation)).ToArray();

            if (calcMidle)
            {
                peaks = peaks.ToArray();
                //Дополнительные уточнения
                foreach (var p in peaks)
                {
                    // Peaks that show a positive concentration but have no Points get their points
                    // created before the results are used.
                    if (p.Calculation.Concentration.Value > 0 && p.Peak.Points == null)
                    {
                        p.Peak.SilentInitPoints();
                    }
                }
            }
            return peaks;
        }

        #region Components

        /// <summary>
        /// Id is the peak name followed directly by the channel name; FillComponents uses it to
        /// skip pairs it has already seen.
        /// </summary>
        class PeakChannel
        {
            public PeakChannel(string peakName, string channelName, string id)
            {
                PeakName = peakName;
                ChannelName = channelName;
                Id = id;
            }

            public string PeakName { get; set; }
            public string ChannelName { get; set; }
            public string Id { get; set; }
        }

        /// <summary>
        /// Makes the main chromatogram list every component that any chromatogram in
        /// pack.Chromatograms computed with a positive concentration. Missing channels are added as
        /// integrable, and missing peaks are added as fake, undetected placeholders.
        /// </summary>
        public static void FillComponents(this ChromatogramPackage pack)
        {
            //Выясняем все пики, для которых есть результат расчётов
            var peakList = new List<PeakChannel>();
            foreach (var channel in pack.Chromatogram.Channels.Where(a => a.IsIntegrable))
            {
                // Calculation2 of the main chromatogram's permanent peaks is reset before the
                // scan.
                foreach (var p in channel.Peaks.Where(a => a.IsPermanent))
                {
                    //Перед выяснением всех пиков обнуляем старые расчёты
                    p.Calculation2 = new PeakCalculation2();
                }
            }
            foreach (var chrm in pack.Chromatograms)
            {
                foreach (var channel in chrm.Channels.Where(a => a.IsIntegrable))
                {
                    var channelName = channel.Name;
                    foreach (var peak in channel.Peaks.Where(a => a.IsPermanent))
                    {
                        if (peak.Calculation.Concentration.Value > 0)
                        {
                            var peakName = peak.Name;
                            var id = peakName + channelName;
                            // Only the first occurrence of a peak and channel pair is kept.
                            if (peakList.Any(a => a.Id == id))
                            {
                                continue;
                            }
                            peakList.Add(new PeakChannel(peakName, channelName, id));
                        }
                    }
                }
            }

            var channels = pack.Chromatogram.Channels;
            foreach (var peakChannel in peakList)
            {
                // Channels and peaks are matched by exact name.
                var c = channels.FirstOrDefault(a => a.Name == peakChannel.ChannelName);
                if (c == null)
                {
                    c = new Channel { IsIntegrable = true, Name = peakChannel.ChannelName };
                    channels.Add(c);
                }
                if (c.Peaks.FirstOrDefault(a => a.Name == peakChannel.PeakName) != null)
                {
                    continue;
                }
                var peak = new Peak { Identification = PeakIdentification.Undetected, Name = peakChannel.PeakName };
                // Marked as fake so that RemoveFake can later blank these placeholders.
                peak.SetIsFake(true);
                c.Peaks.Add(peak);
            }
        }

        #endregion

        #region Components

        /// <summary>
        /// Copies peak formulas from all chromatograms onto the main chromatogram through
        /// Common.SetValue. The paths look like "Channels[Ch1].Peaks[P1].Formula.Value3", built
        /// from the channel name, the peak name and the slot.
        /// </summary>
        public static void FillMiddleFormula(this ChromatogramPackage pack)
        {
            var dic = new Dictionary<string, string>();
            foreach (var chrm in pack.AllChromatograms)
            {
                foreach (var channel in chrm.Channels.Where(a => a.IsIntegrable))
                {
                    foreach (var peak in channel.Peaks.Where(a => a.IsPermanent))
                    {
                        for (var i = 0; i < 10; ++i)
                        {
                            var f = peak.Formula[i];
                            var path = string.Format("Channels[{0}].Peaks[{1}].Formula.Value{2}", channel.Name, peak.Name, i);
                            // For each path, the first non-empty formula in AllChromatograms order
                            // wins; later ones are ignored.
                            if (!string.IsNullOrEmpty(f) && !dic.ContainsKey(path))
                            {
                                dic[path] = f;
                            }
                        }
                    }
                }
            }
            foreach (var d in dic)
            {
                // Writes are made only after collecting, so every path is set once.
                Common.SetValue(pack.Chromatogram, d.Key, d.Value);
            }
        }

        #endregion

        #region Peaks Methods

        /// <summary>
        /// Works in place and returns the same array. Each tuple stays, but its Peak becomes null
        /// when the peak is marked fake.
        /// </summary>
        public static PeakTuple[] RemoveFake(PeakTuple[] tuples)
        {
            if (tuples == null)
            {
                return tuples;
            }
            foreach (var c in tuples)
            {
                if (c.Peak.GetIsFake())
                {
                    c.Peak = null;
                }
            }
            return tuples;
        }

        public static IEnumerable<ResultPeak> GetGroupPeaks(this Chromatogram chromatogram, ResultPeak resultPeak)
        {
            // Null when either argument is null.
            return chromatogram == null || resultPeak == null
                       ? null
                       : GetGroupPeaks(chromatogram, resultPeak.Peak);
        }

        public static IEnumerable<ResultPeak> GetGroupPeaks(this Chromatogram chromatogram, Peak peak)
        {
            // Uses each peak's Calculation, not Calculation2.
            return PeakTuple.GroupPeaks(peak, chromatogram).Select(peakTuple => new ResultPeak(peakTuple.Peak, peakTuple.Channel, peakTuple.Peak.Calculation));
        }

        #endregion

        #region ShowFile

        public static void ShowFile(string fileName)
        {
            try
            {
                // A directory is handed to the shell, which opens it.
                if (Directory.Exists(fileName))
                {
                    Process.Start(fileName);
                    return;
                }

                var p = new Process();
                var psi = new ProcessStartInfo();
                var arg = @"""" + fileName + @"""";
                psi.CreateNoWindow = true;
                psi.WindowStyle = ProcessWindowStyle.Normal;
                psi.FileName = "explorer";
                // For a file, explorer opens its folder in a new window with the file selected.
                // The quotes keep paths with spaces intact.
                psi.Arguments = "/n, /select, " + arg;
                p.StartInfo = psi;
                p.Start();
            }
            catch (Exception err)
            {
                // Errors are logged and not rethrown, so callers get no signal of failure.
                StaticLog.Log(err);
            }
        }

        #endregion

        #region Memory

        public static bool CheckMemory(double limitSize)
        {
            try
            {
                // limitSize is in megabytes: 512 gives 536870912 bytes, which are compared with
                // the process working set.
                var memLimitDigit = limitSize * 1024 * 1024;
                var workingSet64 = Process.GetCurrentProcess().WorkingSet64;
                StaticLog.LogInfo(@"Текущая память {0} лимит {1}", workingSet64, memLimitDigit);
                if (workingSet64 > memLimitDigit)
                {
                    StaticLog.LogError(@"Превышен объём памяти!");
                    return false;
                }
            }
            catch (Exception err)
            {
                // If the working set cannot be read, the error is logged and the memory counts as
                // within the limit.
                StaticLog.Log(err);
            }
            return true;
        }

        #endregion

        public static string MakePath(string delimiter, params string[] values)
        {
            var str = new StringBuilder();
            foreach (var s in values)
            {
                str.Append(s);
                str.Append(delimiter);
            }
            // ("/", "a", "b") gives "a/b". With no values the result is empty.
            return (str.Length > 0) ? str.ToString(0, str.Length - delimiter.Length) : string.Empty;
        }

        #region Formulas

        public static double ToDoubleEx(this string value, double x = 0, double y = 0, double z = 0)
        {
            try
            {
                double result;
                // Any exception or a false result from Calc gives NaN, so callers test for NaN and
                // never catch.
                if (value.Calc(out result, x, y, z))
                {
                    return result;
                }
            }
            catch
            {
            }
            return Double.NaN;
        }

        /// <summary>
        /// Converts a string to double
        /// </summary>
        /// <param name="value">The string</param>
        /// <returns>The digit</returns>
        public static double ToDouble(this string value)
        {
            try
            {
                double result;
                if (value.Calc(out result, 0, 0, 0))
                {
                    return result;
                }
            }
            catch
            {
            }
            return Double.NaN;
        }

        /// <summary>
        /// Converts to a double
        /// </summary>
        /// <param name="args">Аргументы вычислений</param>
        /// <returns>Результат расчётов</returns>
        public static double ToDouble(this OpnArgs args)
        {
            try
            {
                double result;
                // NaN marks any failure in evaluating the prepared arguments.
                if (args.Calc(out result))
                {
                    return result;
                }
            }
            catch (Exception)
            {
            }
            return Double.NaN;
        }

        /// <summary>
        /// Converts nullable bool value to bool
        /// </summary>
        public static bool ToBool(bool? value)
        {
            // Null counts as false.
            return value != null && value.Value;
        }

        #endregion

        public static double ToDouble(object value)
        {
            try
            {
                if (value is String)
                {
                    return ToDouble((string)value);
                }
                if (value is Boolean)
                {
                    return (bool)value ? 1 : 0;
                }
                if (value is Int32)
                {
                    return (int)value;
                }
                if (value is float)
                {
                    return (float)value;
                }
                // Any other value must be a boxed double. A boxed long or decimal, or null, fails
                // the cast and gives NaN.
                return (double)value;
            }
            catch (Exception)
            {
                //Ошибка при преобразовании
                return double.NaN;
            }
        }

        /// <summary>
        /// Разбивает строку на отдельные строки по символам перевода
        /// </summary>
        /// <param name="value">Строка для разбиения</param>
        /// <returns>Массив строк</returns>
        public static string[] SplitLines(this string value)
        {
            // CRLF is listed first so it counts as one line break. Empty lines are dropped but
            // lines of spaces are kept: "a\r\n\r\nb" gives ["a", "b"].
            return Regex.Split(value, "\r\n|\r|\n").Where(a => !string.IsNullOrEmpty(a)).ToArray();
        }


        #region Prepare Calculation Methods

        /// <summary>
        /// Обработка формулы
        /// </summary>
        /// <param name="rootObject">The root object</param>
        /// <param name="currentObject">Current объект</param>
        /// <param name="formula">Формуля для расчёта</param>
        /// <returns>Объект с результами обработки</returns>
        public static OpnArgs FormulaPrepareEx(object rootObject, object currentObject, string formula)
        {
            // The last non-empty line is the expression, and earlier lines may assign x, y or z.
            // "x = {.Area}\nx*2" sets X from the current object's Area and evaluates "x*2".
            var lines = formula.SplitLines().ToList();
            var result = new OpnArgs();

            if (!lines.Any())
            {
                // Only text with no non-empty lines counts as an empty formula; FormulaCalculate
                // stores 0 for it.
                result.IsEmptyFormula = true;
                return result;
            }

            // Expression holds the last line after its placeholders have been replaced.
            result.Expression = FormulaPrepare(rootObject, currentObject, lines.LastOrDefault());

            if (lines.Any())
            {
                lines.Remove(result.Expression);
            }
            foreach (var str in lines)
            {
                // Spaces are removed so "x = 5" matches the "x=" prefix.
                var dstr = str.Trim().Replace(" ", "");
                // For each line, x, y and z are tried in turn, so each line sets at most the
                // variable it starts with.
                CalcVariable("x", result, val => result.X = val, rootObject, currentObject, dstr);
                CalcVariable("y", result, val => result.Y = val, rootObject, currentObject, dstr);
                CalcVariable("z", result, val => result.Z = val, rootObject, currentObject, dstr);
            }

            return result;
        }

        private static void CalcVariable(string vr, OpnArgs args, Action<double> setter, object rootObject, object currentObject, string formula)
        {
            // Case-insensitive, so "X=" also works. Substring(2) drops the two-character prefix,
            // which depends on vr being one character.
            if (formula.StartsWith(vr + "=", StringComparison.InvariantCultureIgnoreCase))
            {
                formula = FormulaPrepare(rootObject, currentObject, formula.Substring(2));
                // The values set so far are passed to the evaluator, so a later line can use
                // variables from earlier lines.
                setter.Invoke(formula.ToDoubleEx(args.X, args.Y, args.Z));
            }
        }


        private static string FormulaPrepare(object rootObject, object currentObject, string formula)
        {
            // Non-greedy, so "{a}+{b}" gives the two placeholders a and b.
            var m = Regex.Matches(formula, @"{(.*?)}").Cast<Match>().Select(match => match.Groups[1].Value).ToList();

            var result = formula;
            foreach (var s in m)
            {
                var p = "{" + s + "}";
                var semicolonSplit = s.Split(';').ToArray();
                if (semicolonSplit.Length == 1)
                {
                    // A leading dot makes the path relative to the current object; otherwise it
                    // starts at the root. The value is put in parentheses to keep precedence:
                    // "{.Area}*2" with Area -3 gives "(-3)*2", and a null value gives "()".
                    result = result.Replace(p, "(" + GetPathValue(currentObject, rootObject, s) + ")");
                }
                else
                {
                    // The text after the last semicolon names a CollectionFunction; the part
                    // before it is the path.
                    var func = semicolonSplit[semicolonSplit.Length - 1];
                    foreach (CollectionFunction val in Enum.GetValues(typeof(CollectionFunction)))
                    {
                        // Names are matched exactly and case-sensitively; with an unknown name the
                        // placeholder stays in the text as it is.
                        if (func == val.ToString())
                        {
                            result = result.Replace(p, "(" + GetPathCollectionValue(currentObject, rootObject, s, val) + ")");
                            break;
                        }
                    }
                }
            }
            return result;
        }

        public static string CodePrepare(string code)
        {
            var m = Regex.Matches(code, @"{(.*?)}").Cast<Match>().Select(match => match.Groups[1].Value).ToList();

            var result = code;
            foreach (var s in m)
            {
                var p = "{" + s + "}";

                if (s.StartsWith(@"."))
                {
                    result = result.Replace(p, String.Format("Convert.ToDouble(currentObject.GetValue(\"{0}\"))", s));
                }
                else
                {
                    result = result.Replace(p, String.Format("Convert.ToDouble(rootObject.GetValue(\"{0}\"))", s));
                }
            }
            return result;
        }

        #endregion

        #region GetPathValue

        private static string GetPathCollectionValue(object currentObject, object rootObject, string path, CollectionFunction func)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            var obj = rootObject;
            // Removes the function suffix: "Peaks.Area;Sum" with Sum gives "Peaks.Area".
            var realPath = path.Replace(";" + func.ToString(), "");

            if (realPath.StartsWith("."))
            {
                realPath = realPath.Substring(1);
                obj = currentObject;
            }
            var value = Common.GetCollectionValue(obj, realPath, func);
            if (value == null)
            {
                // A null result gives "", so the placeholder becomes "()".
                return string.Empty;
            }
            try
            {
                // Going through decimal gives invariant text without exponent notation: 1E-05
                // becomes "0.00001".
                var d = Convert.ToDecimal(value);
                return d.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Values that do not convert to decimal, including doubles outside decimal's
                // range, fall back to their own ToString.
                return value.ToString();
            }
        }

        private static string GetPathValue(object currentObject, object rootObject, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            var obj = rootObject;
            var realPath = path;

            if (realPath.StartsWith("."))
            {
                realPath = realPath.Substring(1);
                obj = currentObject;
            }
            // The path is resolved against the root object or, with a leading dot, the current
            // object.
            var value = Common.GetValue(obj, realPath);
            // Calls the private ToString(object) below, since value is typed as object.
            return value == null ? string.Empty : ToString(value);
        }

        private static string ToString(object value)
        {
            if (value is double || value is float)
            {
                // Writes 99 decimals and trims trailing zeros to avoid exponent notation: 2.5
                // gives "2.5", and 3.0 gives "3." with the point left in place.
                return Convert.ToDouble(value).ToString("F99", CultureInfo.InvariantCulture).TrimEnd('0');
            }
            return value.ToString();
        }

        #endregion

        public static void CheckDir(string directoryName)
        {
            // Null or empty names are ignored. CreateDirectory also creates any missing parent
            // folders.
            if (string.IsNullOrEmpty(directoryName))
            {
                return;
            }
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }

        public static bool RegisterAnalytic31()
        {
            try
            {
                var searchPath = Path.GetDirectoryName(CommandLine.ExeName);
                if (string.IsNullOrEmpty(searchPath))
                {
                    return false;
                }

                // The non-short-circuit | makes sure both keys are updated. The result is true
                // when either key changed and false when both already held the right paths.
                return
                    UpdateRegistry(@"HKEY_LOCAL_MACHINE\Software\Welnovel\Analytic31", "Path", Path.Combine(searchPath, "Analytic31.exe")) |
                    UpdateRegistry(@"HKEY_LOCAL_MACHINE\Software\Welnovel\Analytic31Console", "Path", Path.Combine(searchPath, "Analytic31Console.exe"));
            }
            catch (Exception err)
            {
                // Any error is logged and reported as false.
                StaticLog.Log(err);
                return false;
            }
        }

        public static void BeginInvoke(Action action, int time = 0, Action complited = null)
        {
            var bg = new BackgroundWorker();
            bg.DoWork += (sender, args) =>
            {
                // The delay and the action run on a worker thread, not on the caller's thread.
                Thread.Sleep(time);
                action();
            };
            bg.RunWorkerCompleted += (sender, args) =>
            {
                // BackgroundWorker raises this on the context it was started from. An exception in
                // action is not rethrown here, and complited still runs.
                bg.Dispose();
                if (complited != null)
                {
                    complited();
                }
            };
            bg.RunWorkerAsync();
        }

        public static void WaitTime(int time, Func<bool> cancel)
        {
            var st = Stopwatch.StartNew();
            // cancel is checked before the first sleep, so a true result returns at once;
            // otherwise it polls about every 5 ms until time milliseconds have passed. The calling
            // thread is blocked meanwhile.
            while (!cancel() && st.ElapsedMilliseconds < time)
            {
                Thread.Sleep(5);
            }
        }

        public static bool UpdateRegistry(string keyName, string keyValueName, string value)
        {
            try
            {
                // A missing key reads as null and a missing value as "", so either differs from
                // value and gets written. The method returns true only when it wrote.
                if (Registry.GetValue(keyName, keyValueName, string.Empty) as string != value)
                {
                    Registry.SetValue(keyName, keyValueName, value, RegistryValueKind.String);
                    return true;
                }
            }
            catch (Exception err)
            {
                StaticLog.Log(err);
            }
            return false;
        }

        #region CheckVersion

        public static CheckVersionResult CheckNewVersion(Version curVersion = null, string prefix = "Analytic - 3.1", string searchPath = @"\\fileserver.example\builds\Тестовые версии ПО")
        {
            try
            {
                // With no accessible search folder the check returns null.
                if (!Directory.Exists(searchPath))
                {
                    return null;
                }
                if (curVersion == null)
                {
                    // The running version is corrected the same way as file versions, so both
                    // compare on one scale.
                    curVersion = CorrectVersion(Assembly.GetEntryAssembly().GetName().Version);
                }
                // localVersion keeps the starting version, because curVersion is reused as the
                // highest version found so far.
                var localVersion = curVersion;
                var localFile = string.Empty;
                // Searches subfolders too, for files whose names start with prefix and end in
                // ".exe".
                foreach (var file in Directory.EnumerateFiles(searchPath, prefix + "*.exe", SearchOption.AllDirectories))
                {
                    var curVersion1 = GetVersion(file);
                    // Only strictly newer versions count; a file with the current version is not
                    // reported.
                    if (curVersion1 > curVersion)
                    {
                        curVersion = curVersion1;
                        localFile = file;
                    }
                }
                if (!string.IsNullOrEmpty(localFile))
                {
                    return new CheckVersionResult(localVersion, curVersion, localFile)
                    {
                        Force = CheckBlackList(localVersion, prefix, searchPath)
                    };
                }
            }
            catch (Exception)
            {
            }
            // Null means nothing newer was found or the check failed, since errors are swallowed.
            return null;
        }

        public static bool CheckBlackList(Version curVersion, string prefix, string searchPath)
        {
            try
            {
                var blacklistPath = Path.Combine(searchPath, "BlackList.txt");
                if (!File.Exists(blacklistPath))
                {
                    return false;
                }
                var lines = File.ReadAllLines(blacklistPath);
                var patterns = new List<string>();
                foreach (var line in lines)
                {
                    // A matching line starts with prefix (case-insensitive) and lists version
                    // masks after it, separated by spaces.
                    if (line.StartsWith(prefix, true, CultureInfo.InvariantCulture))
                    {
                        var s = line.Replace(prefix, string.Empty).Split(new[] { ' ' });
                        foreach (var t in s)
                        {
                            if (!string.IsNullOrEmpty(t))
                            {
                                // "*" is appended so each mask matches as a prefix: the mask
                                // "3.1.2" becomes "3.1.2*" and matches 3.1.2.300.
                                patterns.Add(t + "*");
                            }
                        }
                    }
                }
                // The masks are tested against the corrected running version's text.
                var version = curVersion.ToString();
                foreach (var p in patterns)
                {
                    if (IsSatisfies(version, p))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            // A missing file or any error means the version is not blacklisted.
            return false;
        }

        public static bool IsSatisfies(string source, string pattern)
        {
            if (string.IsNullOrEmpty(source))
            {
                return false;
            }
            // Both sides are lowercased, so matching ignores case; a null or empty source gives
            // false.
            var rx = MaskToRegex(pattern.ToLower(), RegexOptions.CultureInvariant);
            var match = rx.Match(source.ToLower());
            return match.Success;
        }

        public static bool IsSatisfies(string source, Regex regex)
        {
            if (string.IsNullOrEmpty(source))
            {
                return false;
            }
            // Only the source is lowercased here, so the regex must come from a lowercase mask, as
            // MaskToRegex(this string) produces.
            var match = regex.Match(source.ToLower());
            return match.Success;
        }

        public static Regex MaskToRegex(this string pattern)
        {
            // Lowercases the mask so the regex suits the lowercased sources in IsSatisfies.
            return MaskToRegex(pattern.ToLower(), RegexOptions.CultureInvariant);
        }

        public static Regex MaskToRegex(string mask, RegexOptions rx_opt)
        {
            // Turns a wildcard mask into an anchored regex, with a backslash keeping the next
            // special character literal. The order matters: '.' and '^' are escaped before the
            // later steps add their own '.' and "[^". "[!x]" becomes "[^x]", '?' one character,
            // '*' a lazy run, and '#' one digit. "3.1*" gives "^3\.1.*?$".
            var t = Regex.Replace(mask, @"(?<!\\)([\.\^])", @"\$1", RegexOptions.Singleline);
            t = Regex.Replace(t, @"\[\!([^\]]+?)\]", @"[^$1]", RegexOptions.Singleline);
            t = Regex.Replace(t, @"(?<!\\)\?", @".{1}", RegexOptions.Singleline);
            t = Regex.Replace(t, @"(?<!\\)\*", @".*?", RegexOptions.Singleline);
            t = Regex.Replace(t, @"(?<!\\)\#", @"[0123456789]{1}", RegexOptions.Singleline);
            // Escapes the remaining regex metacharacters; the '$' in "[^$1]" above was a group
            // reference, not literal text.
            t = Regex.Replace(t, @"(?<!\\)([\!\$\+\-\(\)\,\|\&\'\=])", @"\$1", RegexOptions.Singleline);
            return new Regex(string.Format("^{0}$", t), rx_opt);
        }

        private static Version GetVersion(string path)
        {
            try
            {
                var file = Path.GetFileNameWithoutExtension(path);
                var buf = new StringBuilder();
                foreach (var ch in file)
                {
                    if (ch != '.' && !char.IsDigit(ch))
                    {
                        continue;
                    }
                    buf.Append(ch);
                }
                Version version;
                if (System.Version.TryParse(buf.ToString(), out version))
                {
                    return CorrectVersion(version);
                }
            }
            catch (Exception)
            {
            }
            // A name that does not parse gives an empty version, the smallest possible, so the
            // file never counts as newer.
            return new Version();
        }

        private static Version CorrectVersion(Version version)
        {
            return version.Revision < 100
                       ? new Version(version.Major, version.Minor, version.Build, (version.Revision * 100))
                       : version;
        }

        #endregion

        #region ConvertToString

        /// <summary>
        /// Backing field for the enum caption converter; SetEnumConverter lets it be set only once.
        /// </summary>
        private static Func<Enum, string> _enumConverter;

        public static void SetEnumConverter(Func<Enum, string> converter)
        {
            // A second non-null assignment throws, like the other delegate slots.
            if (_enumConverter != null)
            {
                throw new Analytic31Exception("SetEnumConverter");
            }
            _enumConverter = converter;
        }

        public static string ConvertToString(Enum value)
        {
            var converter = _enumConverter;
            // Without a converter the enum's own ToString is used, which gives the member name, or
            // the number for an undeclared value.
            return converter == null ? value.ToString(CultureInfo.InvariantCulture) : converter(value);
        }

        #endregion

        #region Prefix

        public static string UnPrefix(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Case-insensitive: "FILE:c:\a" gives "c:\a".
            if (!value.StartsWith(FilePrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                return value;
            }
            return value.Substring(FilePrefix.Length);
        }

        public static string Prefix(this string value)
        {
            // "a.txt" gives "file:a.txt"; null, empty and already prefixed values come back
            // unchanged.
            return string.IsNullOrEmpty(value) || value.StartsWith(FilePrefix)
                       ? value
                       : FilePrefix + value;
        }

        #endregion

        #region IsSameProviderInfo

        public static bool IsSameProviderInfo(string info1, string info2)
        {
            if (info1 == null || info2 == null)
            {
                // Null equals only null.
                return info1 == info2;
            }

            // Prefix and extension are removed on both sides, so "file:C:\Data\Run1.ch" and
            // "c:\data\run1.xml" compare equal.
            info1 = Path.ChangeExtension(UnPrefix(info1), "");
            info2 = Path.ChangeExtension(UnPrefix(info2), "");

            // The comparison is ordinal and case-insensitive.
            return String.Compare(info1, info2, StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion 

        public static int GetIndex(double value, IList<double> values)
        {
            if (values == null)
            {
                return -1;
            }

            var orientedOn = -1.0;
            var result = -1;

            for (var i = 0; i < values.Count; ++i)
            {
                var diff = Math.Abs(values[i] - value);

                // Returns the index of the value nearest to value; the list need not be sorted.
                // Ties keep the first index because the comparison is strict: 2.5 in [2, 3] gives
                // 0, and null or empty lists give -1.
                if (orientedOn < 0 || diff < orientedOn)
                {
                    result = i;
                    orientedOn = diff;
                }
            }
            return result;
        }

        public static void Dispose(IDisposable disp)
        {
            if (disp == null)
            {
                return;
            }
            // Null is allowed and ignored.
            disp.Dispose();
        }

        [Localizable(false)]
        public static bool CheckFile(string fileName, string md5, out Stream stream)
        {
            stream = null;
            if (!File.Exists(fileName))
            {
                return false;
            }
            // The hash is uppercase hex without dashes and is compared case-sensitively, so md5
            // must be given in that form.
            var name = ComputeMD5Checksum(fileName);
            if (md5 != name)
            {
                return false;
            }
            // The caller owns the returned stream and must dispose it. FileShare.ReadWrite lets
            // other handles keep reading or writing the file.
            stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return true;
        }

        public static string ComputeMD5Checksum(string path)
        {
            using (var fs = File.OpenRead(path))
            {
                var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                var fileData = new byte[fs.Length];
                fs.Read(fileData, 0, (int)fs.Length);
                // BitConverter.ToString gives uppercase pairs such as "0A-FF", and the dashes are
                // removed.
                var checkSum = BitConverter.ToString(md5.ComputeHash(fileData));
                return checkSum.Replace("-", String.Empty);
            }
        }

        public static Dictionary<string, List<T>> Group<T>(IEnumerable<T> elements, Func<T, string> getGroup)
        {
            var dic = new Dictionary<string, List<T>>();
            foreach (var element in elements)
            {
                // A null key is stored under "", so it joins the group of elements whose key is
                // empty. Elements keep their input order within each group.
                var group = getGroup(element) ?? String.Empty;
                List<T> value;

                if (!dic.TryGetValue(group, out value))
                {
                    value = new List<T>();
                    dic[group] = value;
                }
                value.Add(element);
            }
            return dic;
        }

        /// <summary>
        /// Finds string with the specified key in the ResourceManager provided by the specified type.
        /// The type must have a static property with return type ResourceManager.
        /// If no such property exists then tries to find string in ResourceManager of the entry assembly.
        /// </summary>
        public static string LookupResource(Type resourceManagerProvider, string resourceKey)
        {
            // The ResourceManager found for each type is cached, so the reflection lookup runs
            // once per type.
            if(!_dictionary.ContainsKey(resourceManagerProvider))
            {
                bool found = false;
                foreach (var info in resourceManagerProvider.GetProperties())
                {
                    if(info.PropertyType == typeof (ResourceManager))
                    {
                        // Read with a null target, so the property must be static. The first
                        // public property of type ResourceManager is used.
                        var resourceManager = (ResourceManager)info.GetValue(null, null);

                        _dictionary.Add(resourceManagerProvider, resourceManager);
                        found = true;
                        break;
                    }
                }
                if(!found)
                {
                    // Types with no such property fall back to the "default" resources of the
                    // entry assembly.
                    _dictionary.Add(resourceManagerProvider, _defaultResourceManager);
                }
            }
            return GetString(_dictionary[resourceManagerProvider], resourceKey);
        }

        /// <summary>
        /// Maps each provider type to the ResourceManager that LookupResource found for it.
        /// </summary>
        private readonly static Dictionary<Type, ResourceManager> _dictionary = new Dictionary<Type, ResourceManager>();
        /// <summary>
        /// Built when the class is first initialized, from the entry assembly and the base name
        /// "default".
        /// </summary>
        private readonly static ResourceManager _defaultResourceManager = new ResourceManager("default", Assembly.GetEntryAssembly());

        /// <summary>
        /// Subscribers receive the PluginData passed to OnReportPrepared.
        /// </summary>
        public static event Action<PluginData> ReportPrepared;

        public static void OnReportPrepared(PluginData data)
        {
            // The handler list is copied first so the null check and the call see the same
            // handlers.
            var ready = ReportPrepared;
            if (ready != null)
            {
                ready(data);
            }
        }

        private static string GetString(ResourceManager resourceManager, string resourceKey)
        {
            // A missing key returns the key itself, so callers always get text to show.
            return resourceManager.GetString(resourceKey) ?? resourceKey;
        }

        public static string ValuesToString(IEnumerable<string> items)
        {
            if (items == null)
            {
                return String.Empty;
            }
            var sb = new StringBuilder();
            foreach (var val in items)
            {
                sb.Append(val);
                sb.Append('\n');
            }
            // Joins with '\n' and removes the trailing one: ["a", "b"] gives "a\nb". A lone empty
            // item gives "".
            return sb.Length <= 1 ? String.Empty : sb.ToString(0, sb.Length - 1);
        }
        public static IEnumerable<string> StringToValues(this string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return Enumerable.Empty<string>();
            }
            // Reverses ValuesToString but drops empty items. The split runs lazily, when the
            // result is enumerated.
            return value.Split('\n').Where(a => !String.IsNullOrEmpty(a));
        }

        /// <summary>
        /// Non-breaking space character.
        /// </summary>
        public static char NBSP = '\u00A0';
        /// <summary>
        /// Five non-breaking spaces. Both fields are mutable statics, read when used.
        /// </summary>
        public static string NBTAB = new string(new[] { NBSP, NBSP, NBSP, NBSP, NBSP });
    }
}
