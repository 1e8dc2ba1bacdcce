/*
 * Holds the cleaning options under fixed keys in the base settings store, with defaults of 60
 * days, Delete and no EveryCalc. NeedExecute uses EveryCalc and LastActionTime to limit runs to
 * about one a day. StoreFolder replaces an unusable path before storing it. ResourceEnumConverter
 * shows enum values as localized resource text.
 */
using System;
using System.ComponentModel;
using System.Text;
using Welnovel.Analytic3;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Chromatogram.Project.Helpers;
using System.IO;

namespace Welnovel.Chromatogram.Clean.Process
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ActionType
    {
        Move,
        Delete
    }

    public class CleanProcessSettings : BaseSettings
    {
        /// <summary>
        /// One day in seconds minus one, 86400 - 1 = 86399: a run is due once more than 86399
        /// seconds have passed.
        /// </summary>
        public static int DeltaSeconds = 86400 - 1;

        public CleanProcessSettings(string id, PluginData data, Extras settings) : base(id, data, settings)
        {

        }

        /// <summary>
        /// Папка где будут храниться нужные файлы
        /// </summary>
        public string StoreFolder
        {
            get { return Get<string>("StoreFolder", default(string)); }
            // The new value is checked against the stored one, so an invalid path is replaced
            // before it is stored.
            set { Set("StoreFolder", GetValidPath(value, Get<string>("StoreFolder", default(string))), VariableLevel.User); }
        }

        /// <summary>
        /// Колличество дней до удаления
        /// </summary>
        public int DayToDelete
        {
            get { return Get<int>("DayToDelete", 60); }
            set { Set<int>("DayToDelete", value, VariableLevel.User); }
        }

        /// <summary>
        /// Дата когда был произведен расчет
        /// </summary>
        public DateTime LastActionTime
        {
            get { return Get<DateTime>("LastActionTime", new DateTime()); }
            set { Set<DateTime>("LastActionTime", value, VariableLevel.Current); }
        }

        /// <summary>
        /// Действие с устаревшими файлами
        /// </summary>
        public ActionType Action
        {
            get { return Get<ActionType>("Action", ActionType.Delete); }
            set { Set<ActionType>("Action", value, VariableLevel.User); }
        }

        /// <summary>
        /// Выполнять алгоритм при каждом расчете.
        /// </summary>
        public bool EveryCalc
        {
            get { return Get<bool>("EveryCalc", false); }
            set { Set<bool>("EveryCalc", value, VariableLevel.User); }
        }

        /// <summary>
        /// Нужно ли выполнить алгоритм
        /// </summary>
        public bool NeedExecute
        {
            get
            {
                if (EveryCalc)
                    return true;
                // The default LastActionTime is DateTime.MinValue, so the first run is due; a run
                // at 10:00 yesterday and now 10:00 gives 86400 > 86399.
                return (DateTime.Now - LastActionTime).TotalSeconds > DeltaSeconds;
            }
        }

        private string GetValidPath(string newPath, string oldPath)
        {
            if (!IsValidPath(newPath))
            {
                // Fallback order: the new path if it is valid, then the old one, then a Backup
                // folder under the data root named after the project.
                return !IsValidPath(oldPath)
                    ? Path.Combine(Analytic3DataPath.Root, "Backup", ProjectManager.GetShortProjectName(Analytic3.Core.GetFileName(this.PluginData.Package.Chromatogram)))
                    : oldPath;
            }
            return newPath;
        }

        private bool IsValidPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            // A path that GetValidPathName would alter is rejected, and so is a relative one.
            if (path != ProjectManager.GetValidPathName(path))
                return false;
            return Path.IsPathRooted(path);
        }
    }

    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
                                         object value, Type destinationType)
        {
            //Получаем код ресурса для данной величины
            string str = string.Empty;
            // Looks up a resource such as ActionType_Move in the given culture; if that yields
            // nothing, the standard enum conversion is used.
            if (value is Enum && destinationType == typeof(String))
                str = Properties.Resources.ResourceManager.GetString(value.GetType().Name + "_" + value, culture);

            //Есть ли ресурс с данным именем?
            if (!string.IsNullOrEmpty(str))
                return str;

            //Если нет, то обработаем стандартным образом
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
