namespace Welnovel.Analytic31.GroupProcessing.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {


        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.GroupProcessing.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon Welnovel_Analytic31_GroupProcessing {
            get {
                object obj = ResourceManager.GetObject("Welnovel_Analytic31_GroupProcessing", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Ищет локализованную строку описания архива хроматограмм.
        /// </summary>
        public static string ExportExtension_ZChrxDesc_Архив_хроматограмм {
            get {
                return ResourceManager.GetString("ExportExtension_ZChrxDesc_Архив_хроматограмм", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Мас-спектральный файл.
        /// </summary>
        public static string ExportType_TxtMSD {
            get {
                return ResourceManager.GetString("ExportType_TxtMSD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Архив хроматограмм.
        /// </summary>
        public static string ExportType_Zchrx {
            get {
                return ResourceManager.GetString("ExportType_Zchrx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на AGr.
        /// </summary>
        public static string Extension_Icon {
            get {
                return ResourceManager.GetString("Extension_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработано.
        /// </summary>
        public static string GroupProcess_AddResult_Обработано {
            get {
                return ResourceManager.GetString("GroupProcess_AddResult_Обработано", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пропущено.
        /// </summary>
        public static string GroupProcess_AddResult_Пропущено {
            get {
                return ResourceManager.GetString("GroupProcess_AddResult_Пропущено", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка загрузки : {0}.
        /// </summary>
        public static string GroupProcess_AddToPackage_Ошибка_загрузки__0_ {
            get {
                return ResourceManager.GetString("GroupProcess_AddToPackage_Ошибка_загрузки__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаление файла : {0}.
        /// </summary>
        public static string GroupProcess_AppendToFolder_Удаление_файла__0_ {
            get {
                return ResourceManager.GetString("GroupProcess_AppendToFolder_Удаление_файла__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработка из образца : .
        /// </summary>
        public static string GroupProcess_Calculate__из_образца_ {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate__из_образца_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнено.
        /// </summary>
        public static string GroupProcess_Calculate_Выполнено {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Выполнено", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка образца : {0} :.
        /// </summary>
        public static string GroupProcess_Calculate_Загрузка_образца______0__ {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Загрузка_образца______0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя метода не может быть пустым.
        /// </summary>
        public static string GroupProcess_Calculate_Имя_метода_не_может_быть_пустым {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Имя_метода_не_может_быть_пустым", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не могу загрузить образец.
        /// </summary>
        public static string GroupProcess_Calculate_Не_могу_загрузить_образец {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Не_могу_загрузить_образец", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подготовка к обработке хроматограмм на основе образца : .
        /// </summary>
        public static string GroupProcess_Calculate_Обработка_хроматограмм_по_образцу_ {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Обработка_хроматограмм_по_образцу_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Показать архив.
        /// </summary>
        public static string GroupProcess_Calculate_Показать_архив {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Показать_архив", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка градуировочных уровней в образце провалилась! .
        /// </summary>
        public static string GroupProcess_Calculate_Проверка_градуировочных_уровней_в_образце_провалилась___ {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Проверка_градуировочных_уровней_в_образце_провалилась___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание метода из образца : .
        /// </summary>
        public static string GroupProcess_Calculate_Создание_метода_на_основе_образца_ {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Создание_метода_на_основе_образца_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание метода невозможно.
        /// </summary>
        public static string GroupProcess_Calculate_Создание_метода_невозможно {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Создание_метода_невозможно", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранение метода: {0}.
        /// </summary>
        public static string GroupProcess_Calculate_Сохранение_метода__0_ {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Сохранение_метода__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаление  : {0}.
        /// </summary>
        public static string GroupProcess_Calculate_Удаление_____0_ {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Удаление_____0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалено : {0}.
        /// </summary>
        public static string GroupProcess_Calculate_Удалено__0_ {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Удалено__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка полей паспорта.
        /// </summary>
        public static string GroupProcess_Calculate_Установка_полей_паспорта {
            get {
                return ResourceManager.GetString("GroupProcess_Calculate_Установка_полей_паспорта", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  на .
        /// </summary>
        public static string GroupProcess_CreateMethod__на_ {
            get {
                return ResourceManager.GetString("GroupProcess_CreateMethod__на_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка установки градуировочного уровня : {0} : для : {1} : {2}.
        /// </summary>
        public static string GroupProcess_CreateMethod_Ошибка_установки_градуировочного_уровня___0___для___1__ {
            get {
                return ResourceManager.GetString("GroupProcess_CreateMethod_Ошибка_установки_градуировочного_уровня___0___для___1__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Смена назначения хроматограммы : .
        /// </summary>
        public static string GroupProcess_CreateMethod_Смена_назначения_хроматограммы_ {
            get {
                return ResourceManager.GetString("GroupProcess_CreateMethod_Смена_назначения_хроматограммы_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранение : {0} .
        /// </summary>
        public static string GroupProcess_CreateMethod_Сохранение__0_ {
            get {
                return ResourceManager.GetString("GroupProcess_CreateMethod_Сохранение__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установока градуировочного уровня : {0} : для : {1} : {2}.
        /// </summary>
        public static string GroupProcess_CreateMethod_Установк_градуировочного_уровня___0___для___1__ {
            get {
                return ResourceManager.GetString("GroupProcess_CreateMethod_Установк_градуировочного_уровня___0___для___1__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработка :   {0} : {1}  : {2} .
        /// </summary>
        public static string GroupProcess_CycleDest_Обработка_____0___1_____2__ {
            get {
                return ResourceManager.GetString("GroupProcess_CycleDest_Обработка_____0___1_____2__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка удаления : {0} : {1}.
        /// </summary>
        public static string GroupProcess_DoExport_Ошибка_удаления__0_ {
            get {
                return ResourceManager.GetString("GroupProcess_DoExport_Ошибка_удаления__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание :  : {0} : .
        /// </summary>
        public static string GroupProcess_DoExport_Создание______0__ {
            get {
                return ResourceManager.GetString("GroupProcess_DoExport_Создание______0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаление  : {0} .
        /// </summary>
        public static string GroupProcess_DoExport_Удаление____0__ {
            get {
                return ResourceManager.GetString("GroupProcess_DoExport_Удаление____0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавление к методам : .
        /// </summary>
        public static string GroupProcess_DoImport_Добавление_к_методам_ {
            get {
                return ResourceManager.GetString("GroupProcess_DoImport_Добавление_к_методам_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавление к хроматограммам : .
        /// </summary>
        public static string GroupProcess_DoImport_Добавление_к_хроматограммам_ {
            get {
                return ResourceManager.GetString("GroupProcess_DoImport_Добавление_к_хроматограммам_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Непонятный файл.
        /// </summary>
        public static string GroupProcess_DoImport_Непонятный_файл {
            get {
                return ResourceManager.GetString("GroupProcess_DoImport_Непонятный_файл", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка импорта.
        /// </summary>
        public static string GroupProcess_DoImport_Ошибка_импорта {
            get {
                return ResourceManager.GetString("GroupProcess_DoImport_Ошибка_импорта", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Распаковка архива.
        /// </summary>
        public static string GroupProcess_DoImport_Распаковка_архива {
            get {
                return ResourceManager.GetString("GroupProcess_DoImport_Распаковка_архива", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Групповой отчёт.
        /// </summary>
        public static string GroupProcess_DoReport_Групповой_отчёт {
            get {
                return ResourceManager.GetString("GroupProcess_DoReport_Групповой_отчёт", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка построение МСД-канала : {0} .
        /// </summary>
        public static string GroupProcess_ExecuteCalc_Ошибка_построение_МСД_канала__0_ {
            get {
                return ResourceManager.GetString("GroupProcess_ExecuteCalc_Ошибка_построение_МСД_канала__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Групповая обработка.
        /// </summary>
        public static string GroupProcess_Name_Групповая_обработка {
            get {
                return ResourceManager.GetString("GroupProcess_Name_Групповая_обработка", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка печати : {0}.
        /// </summary>
        public static string GroupProcess_PrintReport_Ошибка_печати__0_ {
            get {
                return ResourceManager.GetString("GroupProcess_PrintReport_Ошибка_печати__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Градуировочный уровень.
        /// </summary>
        public static string GroupProcess_SetPassportField_Градуировочный_уровень {
            get {
                return ResourceManager.GetString("GroupProcess_SetPassportField_Градуировочный_уровень", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Место отбора.
        /// </summary>
        public static string GroupProcess_SetPassportField_Место_отбора {
            get {
                return ResourceManager.GetString("GroupProcess_SetPassportField_Место_отбора", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Название пробы.
        /// </summary>
        public static string GroupProcess_SetPassportField_Название_пробы {
            get {
                return ResourceManager.GetString("GroupProcess_SetPassportField_Название_пробы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Назначение.
        /// </summary>
        public static string GroupProcess_SetPassportField_Назначение {
            get {
                return ResourceManager.GetString("GroupProcess_SetPassportField_Назначение", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объём.
        /// </summary>
        public static string GroupProcess_SetPassportField_Объём {
            get {
                return ResourceManager.GetString("GroupProcess_SetPassportField_Объём", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оператор.
        /// </summary>
        public static string GroupProcess_SetPassportField_Оператор {
            get {
                return ResourceManager.GetString("GroupProcess_SetPassportField_Оператор", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Распаковка конфигурации.
        /// </summary>
        public static string GroupProcess_UnPack_Распаковка_конфигурации {
            get {
                return ResourceManager.GetString("GroupProcess_UnPack_Распаковка_конфигурации", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создать метод.
        /// </summary>
        public static string GroupProcessingType_CreateMethod {
            get {
                return ResourceManager.GetString("GroupProcessingType_CreateMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить.
        /// </summary>
        public static string GroupProcessingType_Delete {
            get {
                return ResourceManager.GetString("GroupProcessingType_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Экспортировать.
        /// </summary>
        public static string GroupProcessingType_Export {
            get {
                return ResourceManager.GetString("GroupProcessingType_Export", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Импортировать.
        /// </summary>
        public static string GroupProcessingType_Import {
            get {
                return ResourceManager.GetString("GroupProcessingType_Import", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработать по образцу.
        /// </summary>
        public static string GroupProcessingType_ProcessBySample {
            get {
                return ResourceManager.GetString("GroupProcessingType_ProcessBySample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Печатать.
        /// </summary>
        public static string GroupProcessingType_Report {
            get {
                return ResourceManager.GetString("GroupProcessingType_Report", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установить поля паспорта.
        /// </summary>
        public static string GroupProcessingType_SetupPassportField {
            get {
                return ResourceManager.GetString("GroupProcessingType_SetupPassportField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установить поля паспорта образца.
        /// </summary>
        public static string GroupProcessingType_SetupPassportFieldSample {
            get {
                return ResourceManager.GetString("GroupProcessingType_SetupPassportFieldSample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите имя файла для экспорта.
        /// </summary>
        public static string GroupProcessSettingsErrors_NoExportFileName {
            get {
                return ResourceManager.GetString("GroupProcessSettingsErrors_NoExportFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите файл(ы) для импорта.
        /// </summary>
        public static string GroupProcessSettingsErrors_NoImportFiles {
            get {
                return ResourceManager.GetString("GroupProcessSettingsErrors_NoImportFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите проект для импорта.
        /// </summary>
        public static string GroupProcessSettingsErrors_NoImportProject {
            get {
                return ResourceManager.GetString("GroupProcessSettingsErrors_NoImportProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите хроматограммы для обработки.
        /// </summary>
        public static string GroupProcessSettingsErrors_NoSelectDestChroms {
            get {
                return ResourceManager.GetString("GroupProcessSettingsErrors_NoSelectDestChroms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите поля паспорта для копирования.
        /// </summary>
        public static string GroupProcessSettingsErrors_NoSelectPassportFieldToCopy {
            get {
                return ResourceManager.GetString("GroupProcessSettingsErrors_NoSelectPassportFieldToCopy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите образец хроматограммы.
        /// </summary>
        public static string GroupProcessSettingsErrors_NoSelectSampleChrom {
            get {
                return ResourceManager.GetString("GroupProcessSettingsErrors_NoSelectSampleChrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пакет хроматограмм будет напечатан с настройками отчета! Перейдите, пожалуйста, на 2-ую вкладку настроек отчета.
        /// </summary>
        public static string GroupProcessSettingsErrors_WrongReportMode {
            get {
                return ResourceManager.GetString("GroupProcessSettingsErrors_WrongReportMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменение поля паспорта без нажатия кнопки &quot;Скопировать из образца&quot;..
        /// </summary>
        public static string PassportCopyType_Custom {
            get {
                return ResourceManager.GetString("PassportCopyType_Custom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Копирование из образца..
        /// </summary>
        public static string PassportCopyType_FromSample {
            get {
                return ResourceManager.GetString("PassportCopyType_FromSample", resourceCulture);
            }
        }
    }
}
