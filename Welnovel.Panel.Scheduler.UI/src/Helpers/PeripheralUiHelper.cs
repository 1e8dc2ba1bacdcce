namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    using System.Windows;
    /// <summary>
    /// Хелпер для шаблонов представления оборудования
    /// </summary>
    public static class PeripheralUiHelper
    {
        /// <summary>
        /// Шаблон выбора метода
        /// </summary>
        public static DataTemplate MethodSelectorTemplate { get; set; }

        /// <summary>
        /// Шаблон листа ид методов
        /// </summary>
        public static DataTemplate MethodListTemplate { get; set; }

        /// <summary>
        /// Шаблон метода
        /// </summary>
        public static DataTemplate MethodViewTemplate { get; set; }

        /// <summary>
        /// Шаблон листа ид инструментальных методов
        /// </summary>
        public static DataTemplate InstrumentMethodListTemplate { get; set; }

        /// <summary>
        /// Шаблон представления универсального проекта
        /// </summary>
        public static DataTemplate UniversalProjectTemplate { get; set; }

        /// <summary>
        /// Шаблон представления универсального метода
        /// </summary>
        public static DataTemplate UniversalMethodViewTemplate { get; set; }

        /// <summary>
        /// Шаблон представления инструментального метода 
        /// </summary>
        public static DataTemplate InstrumentMethodViewTemplate { get; set; }

        /// <summary>
        /// Шаблон выбора канала
        /// </summary>
        public static DataTemplate ChannelTemplate { get; set; }

        /// <summary>
        /// Шаблон выбора группы каналов
        /// </summary>
        public static DataTemplate ChannelsSelectorTemplate { get; set; }

        /// <summary>
        /// Like every template here, this is a static property shared by all screens: it stays null
        /// until assigned, and a later assignment replaces it for every later reader, so code that
        /// reads it early gets null.
        /// </summary>
        public static DataTemplate ChannelsViewTemplate { get; set; }

        /// <summary>
        /// Шаблон редактирования проекта
        /// </summary>
        public static DataTemplate ProjectEditorTemplate { get; set; }

        /// <summary>
        /// Шаблон просмотра проекта
        /// </summary>
        public static DataTemplate ProjectViewTemplate { get; set; }

        /// <summary>
        /// Шаблон комментария
        /// </summary>
        public static DataTemplate CommentTemplate { get; set; }
    }
}
