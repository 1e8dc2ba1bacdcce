namespace Welnovel.Converter.Common.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.Converter.Common.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to Брак.
        /// </summary>
        public static string Chromatogram_IsReject
        {
            get { return ResourceManager.GetString("Chromatogram_IsReject", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Оператор.
        /// </summary>
        public static string ColumnAnalyst_Header
        {
            get { return ResourceManager.GetString("ColumnAnalyst_Header", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Комментарий.
        /// </summary>
        public static string ColumnComments_Header
        {
            get { return ResourceManager.GetString("ColumnComments_Header", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Брак.
        /// </summary>
        public static string ColumnIsReject_Header
        {
            get { return ResourceManager.GetString("ColumnIsReject_Header", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Назначение.
        /// </summary>
        public static string ColumnPurpose_Header
        {
            get { return ResourceManager.GetString("ColumnPurpose_Header", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Проба.
        /// </summary>
        public static string ColumnSample_Header
        {
            get { return ResourceManager.GetString("ColumnSample_Header", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Дата и время.
        /// </summary>
        public static string Column_DateTime
        {
            get { return ResourceManager.GetString("Column_DateTime", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Конвертирование хроматограммы № {0} от {1} ({2}).
        /// </summary>
        public static string Convert_Chromatogram_Heder
        {
            get { return ResourceManager.GetString("Convert_Chromatogram_Heder", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Хроматограммы для проверки.
        /// </summary>
        public static string DialogSend_ChromatogramForChack
        {
            get { return ResourceManager.GetString("DialogSend_ChromatogramForChack", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Все.
        /// </summary>
        public static string DialogWindow_CollectionViewSourceFilter_All
        {
            get { return ResourceManager.GetString("DialogWindow_CollectionViewSourceFilter_All", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Удалить выбранные хроматограммы?.
        /// </summary>
        public static string DialogWindow_DeleteCommandExecute_DeleteChromatograms
        {
            get { return ResourceManager.GetString("DialogWindow_DeleteCommandExecute_DeleteChromatograms", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Удаление хроматограмм.
        /// </summary>
        public static string DialogWindow_DeleteCommandExecute_DeletingChromatograms
        {
            get { return ResourceManager.GetString("DialogWindow_DeleteCommandExecute_DeletingChromatograms", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Удалить проект "{0}"?.
        /// </summary>
        public static string DialogWindow_DeleteProjectCommandExecute_DeleteProject
        {
            get { return ResourceManager.GetString("DialogWindow_DeleteProjectCommandExecute_DeleteProject", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Удаление проекта.
        /// </summary>
        public static string DialogWindow_DeleteProjectCommandExecute_ProjectDeleting
        {
            get { return ResourceManager.GetString("DialogWindow_DeleteProjectCommandExecute_ProjectDeleting", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Оператор.
        /// </summary>
        public static string DialogWindow_GrdChromatograms_AnalystColumn
        {
            get { return ResourceManager.GetString("DialogWindow_GrdChromatograms_AnalystColumn", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Назначение.
        /// </summary>
        public static string DialogWindow_GrdChromatograms_PurposeColumn
        {
            get { return ResourceManager.GetString("DialogWindow_GrdChromatograms_PurposeColumn", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Проба.
        /// </summary>
        public static string DialogWindow_GrdChromatograms_SampleColumn
        {
            get { return ResourceManager.GetString("DialogWindow_GrdChromatograms_SampleColumn", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Все.
        /// </summary>
        public static string Filter_All
        {
            get { return ResourceManager.GetString("Filter_All", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Оператор.
        /// </summary>
        public static string PassportProperties_GetEnumerator_Analyst
        {
            get { return ResourceManager.GetString("PassportProperties_GetEnumerator_Analyst", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Комментарий.
        /// </summary>
        public static string PassportProperties_GetEnumerator_Comments
        {
            get { return ResourceManager.GetString("PassportProperties_GetEnumerator_Comments", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Разбавление.
        /// </summary>
        public static string PassportProperties_GetEnumerator_Dilution
        {
            get { return ResourceManager.GetString("PassportProperties_GetEnumerator_Dilution", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Номер.
        /// </summary>
        public static string PassportProperties_GetEnumerator_Number
        {
            get { return ResourceManager.GetString("PassportProperties_GetEnumerator_Number", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Объём пробы.
        /// </summary>
        public static string PassportProperties_GetEnumerator_Quantity
        {
            get { return ResourceManager.GetString("PassportProperties_GetEnumerator_Quantity", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Проба.
        /// </summary>
        public static string PassportProperties_GetEnumerator_Sample
        {
            get { return ResourceManager.GetString("PassportProperties_GetEnumerator_Sample", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Выберите проект или папку.
        /// </summary>
        public static string SelectProjectOrFolder
        {
            get { return ResourceManager.GetString("SelectProjectOrFolder", resourceCulture); }
        }
    }
}
