namespace Welnovel.Analytic31.Combine.SettingsEdit.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.Combine.SettingsEdit.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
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
        ///   Ищет локализованную строку, похожую на Выбрать внешний ресурс.
        /// </summary>
        public static string ActionReference {
            get {
                return ResourceManager.GetString("ActionReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать и отредактировать файл.
        /// </summary>
        public static string ActionSelectAndEditFile {
            get {
                return ResourceManager.GetString("ActionSelectAndEditFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать вычисление.
        /// </summary>
        public static string ActionSelectCalculation {
            get {
                return ResourceManager.GetString("ActionSelectCalculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать хроматограммы.
        /// </summary>
        public static string ActionSelectChromatograms {
            get {
                return ResourceManager.GetString("ActionSelectChromatograms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать папку.
        /// </summary>
        public static string ActionSelectDir {
            get {
                return ResourceManager.GetString("ActionSelectDir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать файл.
        /// </summary>
        public static string ActionSelectFile {
            get {
                return ResourceManager.GetString("ActionSelectFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать часть отчета.
        /// </summary>
        public static string ActionSelectReportSections {
            get {
                return ResourceManager.GetString("ActionSelectReportSections", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать несколько пользователей системы.
        /// </summary>
        public static string ActionSelectSeveralItems {
            get {
                return ResourceManager.GetString("ActionSelectSeveralItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник значения.
        /// </summary>
        public static string ActionValueSource {
            get {
                return ResourceManager.GetString("ActionValueSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Применить.
        /// </summary>
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Astm5307 AddIstd.
        /// </summary>
        public static string Astm5307AddIstd {
            get {
                return ResourceManager.GetString("Astm5307AddIstd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string ButtonCancelSelection {
            get {
                return ResourceManager.GetString("ButtonCancelSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Компонент.
        /// </summary>
        public static string CalibrationControlComponent {
            get {
                return ResourceManager.GetString("CalibrationControlComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Описание.
        /// </summary>
        public static string CalibrationControlDescription {
            get {
                return ResourceManager.GetString("CalibrationControlDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл.
        /// </summary>
        public static string CalibrationControlFile {
            get {
                return ResourceManager.GetString("CalibrationControlFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на R2.
        /// </summary>
        public static string CalibrationControlR2 {
            get {
                return ResourceManager.GetString("CalibrationControlR2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RSD.
        /// </summary>
        public static string CalibrationControlRsd {
            get {
                return ResourceManager.GetString("CalibrationControlRsd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип контроля.
        /// </summary>
        public static string CalibrationControlType {
            get {
                return ResourceManager.GetString("CalibrationControlType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактор колонок.
        /// </summary>
        public static string ColumnsEditor {
            get {
                return ResourceManager.GetString("ColumnsEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отображаемое имя.
        /// </summary>
        public static string ColumnsEditorDisplay {
            get {
                return ResourceManager.GetString("ColumnsEditorDisplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формат.
        /// </summary>
        public static string ColumnsEditorFormat {
            get {
                return ResourceManager.GetString("ColumnsEditorFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя колонки.
        /// </summary>
        public static string ColumnsEditorName {
            get {
                return ResourceManager.GetString("ColumnsEditorName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактировать.
        /// </summary>
        public static string CommonEdit {
            get {
                return ResourceManager.GetString("CommonEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Встроенный.
        /// </summary>
        public static string CommonEmbedded {
            get {
                return ResourceManager.GetString("CommonEmbedded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранен из ресурсов.
        /// </summary>
        public static string CommonSaveFromResource {
            get {
                return ResourceManager.GetString("CommonSaveFromResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Стандартный.
        /// </summary>
        public static string CommonStandard {
            get {
                return ResourceManager.GetString("CommonStandard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При загрузке новых данных текущие - будут потеряны.
        ///&lt;p&gt;Продолжить?.
        /// </summary>
        public static string ConfirmNewData {
            get {
                return ResourceManager.GetString("ConfirmNewData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры контроля расхождения.
        /// </summary>
        public static string ControlParameter {
            get {
                return ResourceManager.GetString("ControlParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры контроля.
        /// </summary>
        public static string ControlParameterHeader {
            get {
                return ResourceManager.GetString("ControlParameterHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;div class=&quot;item&quot;&gt;Концентрация за границей диапазона!&lt;/div&gt;.
        /// </summary>
        public static string ConvergenceConcOutOfRange {
            get {
                return ResourceManager.GetString("ConvergenceConcOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактор совпадения.
        /// </summary>
        public static string ConvergenceEditor {
            get {
                return ResourceManager.GetString("ConvergenceEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нормативная функция.
        /// </summary>
        public static string ConvergenceNormativeFunction {
            get {
                return ResourceManager.GetString("ConvergenceNormativeFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Компоненты.
        /// </summary>
        public static string ConvergenceRangeComponents {
            get {
                return ResourceManager.GetString("ConvergenceRangeComponents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Описание.
        /// </summary>
        public static string ConvergenceRangeDescription {
            get {
                return ResourceManager.GetString("ConvergenceRangeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включать максимальное значение.
        /// </summary>
        public static string ConvergenceRangeIsMaxInclude {
            get {
                return ResourceManager.GetString("ConvergenceRangeIsMaxInclude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включать минимальное значение.
        /// </summary>
        public static string ConvergenceRangeIsMinInclude {
            get {
                return ResourceManager.GetString("ConvergenceRangeIsMinInclude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Максимум.
        /// </summary>
        public static string ConvergenceRangeMax {
            get {
                return ResourceManager.GetString("ConvergenceRangeMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Минимум.
        /// </summary>
        public static string ConvergenceRangeMin {
            get {
                return ResourceManager.GetString("ConvergenceRangeMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новое.
        /// </summary>
        public static string Create {
            get {
                return ResourceManager.GetString("Create", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По умолчанию.
        /// </summary>
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить выбранное.
        /// </summary>
        public static string DeleteSelected {
            get {
                return ResourceManager.GetString("DeleteSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить установки.
        /// </summary>
        public static string DeleteSettings {
            get {
                return ResourceManager.GetString("DeleteSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы уверены, что хотите удалить следующие установки: {0}.
        /// </summary>
        public static string DeleteSettingsConfirm {
            get {
                return ResourceManager.GetString("DeleteSettingsConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свой.
        /// </summary>
        public static string Document {
            get {
                return ResourceManager.GetString("Document", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внешнее приложение.
        /// </summary>
        public static string ExternalApp {
            get {
                return ResourceManager.GetString("ExternalApp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аргументы.
        /// </summary>
        public static string ExternalAppArguments {
            get {
                return ResourceManager.GetString("ExternalAppArguments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свой.
        /// </summary>
        public static string ExternalAppArgumentsCustom {
            get {
                return ResourceManager.GetString("ExternalAppArgumentsCustom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на JSON.
        /// </summary>
        public static string ExternalAppArgumentsJson {
            get {
                return ResourceManager.GetString("ExternalAppArgumentsJson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на XML.
        /// </summary>
        public static string ExternalAppArgumentsXml {
            get {
                return ResourceManager.GetString("ExternalAppArgumentsXml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь к приложению.
        /// </summary>
        public static string ExternalAppPath {
            get {
                return ResourceManager.GetString("ExternalAppPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Меню.
        /// </summary>
        public static string Menu {
            get {
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить.
        /// </summary>
        public static string MenuAdd {
            get {
                return ResourceManager.GetString("MenuAdd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Восстановить по умолчанию.
        /// </summary>
        public static string MenuDefault {
            get {
                return ResourceManager.GetString("MenuDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить.
        /// </summary>
        public static string MenuDelete {
            get {
                return ResourceManager.GetString("MenuDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вниз.
        /// </summary>
        public static string MenuDown {
            get {
                return ResourceManager.GetString("MenuDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть.
        /// </summary>
        public static string MenuOpen {
            get {
                return ResourceManager.GetString("MenuOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Просмотр в браузере.
        /// </summary>
        public static string MenuPreviewInBrowser {
            get {
                return ResourceManager.GetString("MenuPreviewInBrowser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значащих цифр.
        /// </summary>
        public static string MenuRoundE {
            get {
                return ResourceManager.GetString("MenuRoundE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Числа после запятой.
        /// </summary>
        public static string MenuRoundF {
            get {
                return ResourceManager.GetString("MenuRoundF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значащие цифры и число после запятой.
        /// </summary>
        public static string MenuRoundG {
            get {
                return ResourceManager.GetString("MenuRoundG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим округления.
        /// </summary>
        public static string MenuRoundMode {
            get {
                return ResourceManager.GetString("MenuRoundMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не округлять.
        /// </summary>
        public static string MenuRoundNone {
            get {
                return ResourceManager.GetString("MenuRoundNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить.
        /// </summary>
        public static string MenuSave {
            get {
                return ResourceManager.GetString("MenuSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шаблон.
        /// </summary>
        public static string MenuTemplate {
            get {
                return ResourceManager.GetString("MenuTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим тестирования.
        /// </summary>
        public static string MenuTestMode {
            get {
                return ResourceManager.GetString("MenuTestMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вверх.
        /// </summary>
        public static string MenuUp {
            get {
                return ResourceManager.GetString("MenuUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр.
        /// </summary>
        public static string NormHeader {
            get {
                return ResourceManager.GetString("NormHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не использовать.
        /// </summary>
        public static string NotUse {
            get {
                return ResourceManager.GetString("NotUse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть установки.
        /// </summary>
        public static string OpenSettingsFile {
            get {
                return ResourceManager.GetString("OpenSettingsFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть файл установок.
        /// </summary>
        public static string OpenSettingsFileAnyDir {
            get {
                return ResourceManager.GetString("OpenSettingsFileAnyDir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сбросить.
        /// </summary>
        public static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Округление.
        /// </summary>
        public static string Round {
            get {
                return ResourceManager.GetString("Round", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хроматограммы.
        /// </summary>
        public static string SelectChromatograms {
            get {
                return ResourceManager.GetString("SelectChromatograms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите конфигурацию в Пути->Путь к ресурсам.
        /// </summary>
        public static string SelectDirDescription {
            get {
                return ResourceManager.GetString("SelectDirDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установки сохранены.
        /// </summary>
        public static string SettingsSaved {
            get {
                return ResourceManager.GetString("SettingsSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хроматограммы.
        /// </summary>
        public static string TabChromatograms {
            get {
                return ResourceManager.GetString("TabChromatograms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры.
        /// </summary>
        public static string TableColumnParameter {
            get {
                return ResourceManager.GetString("TableColumnParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значения.
        /// </summary>
        public static string TableColumnValue {
            get {
                return ResourceManager.GetString("TableColumnValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установки.
        /// </summary>
        public static string TabSettings {
            get {
                return ResourceManager.GetString("TabSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загруженные с датчика.
        /// </summary>
        public static string ValueSourceFromSensor {
            get {
                return ResourceManager.GetString("ValueSourceFromSensor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ввод оператором.
        /// </summary>
        public static string ValueSourceManual {
            get {
                return ResourceManager.GetString("ValueSourceManual", resourceCulture);
            }
        }
    }
}
