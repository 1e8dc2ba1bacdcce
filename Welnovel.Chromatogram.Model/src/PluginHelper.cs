using System;
using System.Collections.Generic;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Связь процессов обработки с программой, в которой они работают: запросы к программе
    /// (ActionDelegate), поиск опорных пиков МСД (SupportPeaksDelegate) и настройки процессов
    /// уровней проекта и пользователя (ExtrasDelegate).
    /// </summary>
    public static class PluginHelper
    {
        /// <summary>Запросы процессов к программе</summary>
        public enum ActionType
        {
            Rename,
            VisibleChange,
            ShowAbout,
            AddUserField,
            SetupDataGrid,
            GetChannelColor,
            BuildPeakCaption,
            ForcePlannerCalc,
            AddData,
            AddExtra,
            Convert,
            EnablePropertyChanged,
            FillFromCache,
            FilterChannelNameForGraph,
            GetColor,
            GetPeakDescription,
            HideColumnInReportTable,
            Name,
            PeakLabel,
            SetColumnName,
            SetColumnVisible,
            Show,
            ShowColumnInReportTable,
            GetPDASpectr,
        }

        private static readonly Dictionary<string, Extras> ProjectExtras = new Dictionary<string, Extras>();

        /// <summary>Обработчик запросов, который устанавливает программа</summary>
        public static Func<ActionType, object, object> ActionDelegate { get; set; }

        /// <summary>Хранилище программы для настроек процесса: id процесса, уровень (Project, User...); null - не хранит</summary>
        public static Func<string, string, Extras> ExtrasDelegate { get; set; }

        /// <summary>Поиск опорных пиков МСД: пик, данные МСД, настройки проекта</summary>
        public static Func<Peak, object, object, SupportPeakInfo[]> SupportPeaksDelegate { get; set; }

        /// <summary>Передаёт запрос программе; без программы ответ null</summary>
        public static object DoAction(ActionType action, object param)
        {
            var handler = ActionDelegate;
            return handler == null ? null : handler(action, param);
        }

        /// <summary>Преобразование объекта модели в представление программы</summary>
        public static object Convert(object value)
        {
            return DoAction(ActionType.Convert, value);
        }

        /// <summary>Спектр ДМД пика</summary>
        public static object GetPDASpectr(Peak peak)
        {
            return DoAction(ActionType.GetPDASpectr, peak);
        }

        /// <summary>
        /// Настройки процесса уровня level (по умолчанию проекта) из хранилища программы; те, что она не
        /// хранит, - на время работы программы, создаются при первом обращении
        /// </summary>
        public static Extras GetExtras(string id, string level = "Project")
        {
            var stored = ExtrasDelegate?.Invoke(id, level);
            if (stored != null)
            {
                return stored;
            }
            lock (ProjectExtras)
            {
                Extras extras;
                if (!ProjectExtras.TryGetValue(level + ":" + id, out extras))
                {
                    extras = new Extras();
                    ProjectExtras[level + ":" + id] = extras;
                }
                return extras;
            }
        }

        /// <summary>Опорные пики МСД для пика; без обработчика - пусто</summary>
        public static SupportPeakInfo[] GetSupportPeaks(this Peak peak, object msData, object projectSettings)
        {
            var handler = SupportPeaksDelegate;
            return handler == null ? new SupportPeakInfo[0] : handler(peak, msData, projectSettings);
        }
    }

    /// <summary>Опорный пик МСД: масса и площадь</summary>
    public class SupportPeakInfo
    {
        public SupportPeakInfo()
        {
        }

        /// <summary>Пик, найденный по массе; масса хранится в его Tag</summary>
        public SupportPeakInfo(Peak peak)
        {
            Mass = (double)peak.Tag;
            Area = peak.Calculation.Area;
        }

        public double Mass { get; set; }

        public double Area { get; set; }
    }
}
