/*
 * Holds the project display settings and the list of registered support projects in static
 * properties, and converts WPF layout values to and from stored primitives. Init must run before
 * ProjectSettings is read; until then the property is null. SupportProjects is built on first
 * access by reading subkeys of HKLM Software\Welnovel\Analytic30, and each SupportProject keeps
 * its icon and passport-field strings raw until Icon or PassportFields is first read.
 * StoreGridLength and StoreWindowState adapt Store to GridLength (as a double) and WindowState (as
 * its name).
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.Chromatogram.Model;
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    /// <summary>
    /// Сохранение и загрузка данных экрана проектов.
    /// </summary>
    public static class StorageUI
    {
        /// <summary>
        /// Инициализация.
        /// </summary>
        /// <param name="universalStorage"></param>
        public static void Init(UniversalStorage universalStorage)
        {
            // Each call replaces ProjectSettings with a new instance bound to the given storage.
            ProjectSettings = new ProjectSettingsUI(universalStorage);
        }
        /// <summary>
        /// Данные, относящиеся к настройкам отображения основного проекта (спектра, хроматограммы...).
        /// </summary>
        public static ProjectSettingsUI ProjectSettings { get; private set; }
        /// <summary>
        /// Filled on the first read of SupportProjects and reused afterwards, so registry changes
        /// made later are not picked up.
        /// </summary>
        private static SupportProjects _supportProjects;

        /// <summary>
        /// Hidden from property grids.
        /// </summary>
        [Browsable(false)]
        public static SupportProjects SupportProjects => _supportProjects ?? (_supportProjects = new SupportProjects());
    }

    /// <summary>
    /// Encodes a GridLength as one double: star lengths below 10 become negative numbers and every
    /// other length keeps its plain value.
    /// </summary>
    public class StoreGridLength : Store<double>
    {
        public StoreGridLength()
        {
        }

        public StoreGridLength(string path, GridLength defValue, string name, StorageLocations store)
            : base(path, ToDouble(defValue), name, store)
        {
        }

        /// <summary>
        /// Stored double to GridLength; ConvertBack does the reverse, so both must use the same
        /// encoding.
        /// </summary>
        public override object Convert(object value)
        {
            return FromDouble((double)value);
        }

        public override object ConvertBack(object value)
        {
            return ToDouble((GridLength)value);
        }

        public static double ToDouble(GridLength length)
        {
            // Example: 2* gives -2 and 300 pixels gives 300. A 15* length gives 15, which reads
            // back as 15 pixels, and Auto lengths also come back as pixel lengths.
            if (length.IsStar && length.Value < 10)
                return -length.Value;
            return length.Value;
        }

        public static GridLength FromDouble(double value)
        {
            // Only values strictly between -10 and 0 mean star: -2 gives 2*, while -12 gives 12
            // pixels and 0 gives 0 pixels.
            if (value < 0 && value > -10)
                return new GridLength(-value, GridUnitType.Star);
            return new GridLength(Math.Abs(value));
        }
    }

    public class StoreWindowState : Store<string>
    {
        public StoreWindowState()
        {
        }

        public StoreWindowState(string path, WindowState defValue, string name, StorageLocations store)
            : base(path, defValue.ToString(), name, store)
        {
        }

        public override object Convert(object value)
        {

            WindowState wins;
            // Parsing ignores case; null or unrecognised text falls back to Normal. Numeric text
            // is also accepted by Enum.TryParse.
            if (!Enum.TryParse(value as string, true, out wins))
                wins = WindowState.Normal;
            return wins;
        }

        public override object ConvertBack(object value)
        {
            // Expects a boxed WindowState; any other type makes the cast throw.
            return ((WindowState)value).ToString();
        }

    }

    public class SupportProjects
    {
        public List<SupportProject> Projects { get; private set; }

        public SupportProjects()
        {
            Projects = new List<SupportProject>();
            // The outer catch logs failures opening the root key and leaves Projects with whatever
            // was added.
            try
            {
                using (var rkey = Registry.LocalMachine)
                using (var firmsKey = rkey.OpenSubKey(@"Software\Welnovel\Analytic30"))
                {
                    // A missing key leaves the list empty.
                    if (firmsKey != null)
                    {
                        var projectNames = firmsKey.GetSubKeyNames();
                        if (projectNames.IsNotNull())
                        {
                            foreach (var project in projectNames)
                            {
                                using (var projectKey = firmsKey.OpenSubKey(project))
                                {
                                    // A failure in one project is logged and skipped, so the
                                    // remaining subkeys still load.
                                    try
                                    {
                                        if (projectKey != null)
                                        {
                                            // When Name is empty the file name of Path is used, so
                                            // a Path ending in Lab.prj gives the name Lab.prj; if
                                            // Path is absent too, Name stays null.
                                            var fileName = projectKey.GetValue("Path") as string;
                                            var name =
                                                projectKey.GetValue("Name") as string;
                                            if (string.IsNullOrEmpty(name))
                                                name = Path.GetFileName(fileName);
                                            // PassportFields and Icon are stored as raw strings;
                                            // parsing waits for the first property read.
                                            Projects.Add(new SupportProject(projectKey.GetValue("PassportFields") as string, projectKey.GetValue("Icon") as string)

                                            {
                                                Name = name,
                                                FileName = fileName
                                            });
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        StaticLog.Log(e, true);
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                StaticLog.Log(e, false);
            }
        }

    }

    public class SupportProjectBase
    {
        /// <summary>
        /// A derived constructor may set _icon directly, in which case _iconStr is never converted.
        /// </summary>
        protected Brush _icon;
        protected string _iconStr;
        protected string _passportFieldsInfo;

        public SupportProjectBase()
        {
        }

        public SupportProjectBase(string name, string icon, string passportFieldsInfo)
        {
            Name = name;
            _iconStr = icon;
            _passportFieldsInfo = passportFieldsInfo;
        }


        public string Name { get; set; }

        /// <summary>
        /// Converted on first read and cached; a null result is retried on the next read.
        /// </summary>
        public Brush Icon => _icon ?? (_icon = GuiUtils.ConvertToBrush(_iconStr));
        private List<PassportField> _passportFields;

        public List<PassportField> PassportFields
        {
            get { return _passportFields ?? (_passportFields = ToPassportFields(_passportFieldsInfo)); }
        }

        /// <summary>
        /// Fields are separated by '@', pairs within a field by '|', key and value by '='. Example:
        /// "key=Op|name=Operator|type=int|value=3" gives Path Op, Name Operator, an Int value type
        /// and default 3. Any exception ends parsing and returns the fields completed before it.
        /// </summary>
        private static List<PassportField> ToPassportFields(string fieldsInfo)
        {
            var result = new List<PassportField>();
            try {
                if (string.IsNullOrEmpty(fieldsInfo))
                    return result;
                var fields = fieldsInfo.Split('@');
                foreach (var srtPassportFields in fields)
                {
                    // Every field starts as a string user field, so a field with no type pair
                    // keeps a string value.
                    var passportField =
                        new PassportField(null)
                        {
                            FieldType = PassportFieldType.UserField
                        }.SetValueType(PassportValueType.String);
                    var keyValues = srtPassportFields.Split('|');
                    foreach (var keyValue in keyValues)
                    {
                        var values = keyValue.Split('=').ToArray();
                        var key = values[0];
                        if (key.IsSame("key"))
                            passportField.Path = values[1];
                        else if (key.IsSame("type"))
                        {
                            // An unrecognised type name leaves the earlier value type and default
                            // untouched.
                            var type = values[1].ToLower();
                            if (type.IsSame("string"))
                            {
                                passportField.SetValueType(PassportValueType.String);
                                passportField.DefaultValue = string.Empty;
                            }
                            else if (type.IsSame("double"))
                            {
                                passportField.SetValueType(PassportValueType.Double);
                                passportField.DefaultValue = 0.0;
                            }
                            else if (type.IsSame("int"))
                            {
                                passportField.SetValueType(PassportValueType.Int);
                                passportField.DefaultValue =  0;
                            }
                            else if (type.IsSame("bool"))
                            {
                                passportField.SetValueType(PassportValueType.Bool);
                                passportField.DefaultValue =  false;
                            }
                            else if (type.IsSame("date")||type.IsSame("datetime"))
                            {
                                passportField.SetValueType(PassportValueType.DateTime);
                                // The default is the time of parsing, not of use.
                                passportField.DefaultValue =  DateTime.UtcNow;
                            }
                        }
                        else if (key.IsSame("name"))
                            passportField.Name = values[1];
                        else if (key.IsSame("value"))
                        {
                            // The value is read with the type known so far, so pair order matters:
                            // "value=3|type=int" parses 3 as a string, then the type pair resets
                            // the default to 0.
                            switch (passportField.ValueType)
                            {
                                // Dates from the value pair are ignored; the default stays at the
                                // parse time.
                                case PassportValueType.DateTime:
                                    break;
                                case PassportValueType.Double:
                                    passportField.DefaultValue = values[1].ToDouble();
                                    break;
                                case PassportValueType.Int:
                                    passportField.DefaultValue = (int) values[1].ToDouble();
                                    break;
                                case PassportValueType.Bool:
                                    // Any number above zero is true: "1" gives true, "0" gives
                                    // false.
                                    passportField.DefaultValue = values[1].ToDouble() > 0.0;
                                    break;
                                case PassportValueType.String:
                                case PassportValueType.StoredString:
                                default:
                                    passportField.DefaultValue = values[1];
                                    break;
                            }                            
                        }
                    }
                    // Fields without a key pair are dropped.
                    if (!string.IsNullOrEmpty(passportField.Path))
                        result.Add(passportField);
                }
             }
            catch (Exception) {
            }
            return result;
        }

    }
    public class SupportProject : SupportProjectBase
    {
        /// <summary>
        /// Used by the registry reader, which sets Name and FileName through an object initializer.
        /// </summary>
        public SupportProject(string passportFieldInfo, string icon)
        {
            _passportFieldsInfo = passportFieldInfo;
            _iconStr = icon;
        }
        /// <summary>
        /// The brush is set directly, so Icon skips conversion, and with no passport string
        /// PassportFields is empty.
        /// </summary>
        public SupportProject(string name, string fileName, Brush icon)
        {
            Name = name;
            FileName = fileName;
            _icon = icon;
        }



        public string FileName { get; set; }
    }
}
