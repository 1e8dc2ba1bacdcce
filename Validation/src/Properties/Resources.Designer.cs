namespace Validation.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените ваш .ResX файл, а затем перезапустите ResGen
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
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Validation.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Список добавленных документов.
        /// </summary>
        public static string AddedDocumentsList {
            get {
                return ResourceManager.GetString("AddedDocumentsList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Документы будут добавлены в конец, после каждого добавленного файла будет идти титульный лист.
        /// </summary>
        public static string AddingXpsDescription {
            get {
                return ResourceManager.GetString("AddingXpsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить страницу.
        /// </summary>
        public static string AddPage {
            get {
                return ResourceManager.GetString("AddPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить документ XPS.
        /// </summary>
        public static string AddXpsDocument {
            get {
                return ResourceManager.GetString("AddXpsDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внимание.
        /// </summary>
        public static string Attention {
            get {
                return ResourceManager.GetString("Attention", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Протокол подтверждения квалификации.
        /// </summary>
        public static string BasicQualificationProtocol {
            get {
                return ResourceManager.GetString("BasicQualificationProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Такой сертификат уже существует.
        /// </summary>
        public static string CertificateIsExist {
            get {
                return ResourceManager.GetString("CertificateIsExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сертификат отсутствует.
        /// </summary>
        public static string CertificateNoExist {
            get {
                return ResourceManager.GetString("CertificateNoExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сертификат не найден.
        /// </summary>
        public static string CertificateNotFound {
            get {
                return ResourceManager.GetString("CertificateNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сертификат пользователя не найден. Добавьте хотя бы один действительный сертификат в хранилище в Internet Options----&gt;Content -----&gt; Certificates----&gt;Personal.
        /// </summary>
        public static string CertificateNotFoundFull {
            get {
                return ResourceManager.GetString("CertificateNotFoundFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сертификат не был выбран.
        /// </summary>
        public static string CertificateNotSelected {
            get {
                return ResourceManager.GetString("CertificateNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Контрольная сумма модулей.
        /// </summary>
        public static string Checksums_of_Modules {
            get {
                return ResourceManager.GetString("Checksums_of_Modules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет ресурс с пользовательскими настройками (путь к файлу конфигурации).
        /// </summary>
        public static byte[] rennodex {
            get {
                return ((byte[])(ResourceManager.GetObject("rennodex", resourceCulture)));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы уверены, что хотите выйти?.
        /// </summary>
        public static string ClosingQuestion {
            get {
                return ResourceManager.GetString("ClosingQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверять подключение.
        /// </summary>
        public static string ConnectionType {
            get {
                return ResourceManager.GetString("ConnectionType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Содержание.
        /// </summary>
        public static string Contents {
            get {
                return ResourceManager.GetString("Contents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Протокол введения в эксплуатацию.
        /// </summary>
        public static string ContinuationInputProtocol {
            get {
                return ResourceManager.GetString("ContinuationInputProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Продолжим.
        /// </summary>
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Продолжено.
        /// </summary>
        public static string Continued {
            get {
                return ResourceManager.GetString("Continued", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создать соединение.
        /// </summary>
        public static string CreateAConnection {
            get {
                return ResourceManager.GetString("CreateAConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создан Протокол квалификации.
        /// </summary>
        public static string CreateQualificationProtocol {
            get {
                return ResourceManager.GetString("CreateQualificationProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить выбранный документ XPS.
        /// </summary>
        public static string DeleteCurrentXpsDocument {
            get {
                return ResourceManager.GetString("DeleteCurrentXpsDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Описание.
        /// </summary>
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на №.
        /// </summary>
        public static string DfpcNumber {
            get {
                return ResourceManager.GetString("DfpcNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Буфер обмена пуст.
        /// </summary>
        public static string ErrorClipboardEmpty {
            get {
                return ResourceManager.GetString("ErrorClipboardEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Контрольные суммы исполняемых файлов не целы.
        /// </summary>
        public static string ErrorIntegrity {
            get {
                return ResourceManager.GetString("ErrorIntegrity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плагины не найдены. Программа остановлена..
        /// </summary>
        public static string ErrorPluginNotFound {
            get {
                return ResourceManager.GetString("ErrorPluginNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь к файлу.
        /// </summary>
        public static string ExecFileListPath {
            get {
                return ResourceManager.GetString("ExecFileListPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Версия.
        /// </summary>
        public static string ExecFileListVersion {
            get {
                return ResourceManager.GetString("ExecFileListVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя файла.
        /// </summary>
        public static string File_Name {
            get {
                return ResourceManager.GetString("File_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл уже создан, попробуйте сгенерировать снова.
        /// </summary>
        public static string FileAlreadyExists {
            get {
                return ResourceManager.GetString("FileAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл сертификата|*.cer.
        /// </summary>
        public static string FilterCertificate {
            get {
                return ResourceManager.GetString("FilterCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файлы изображений|*.png;*.jpeg;*.jpg.
        /// </summary>
        public static string FilterImageFiles {
            get {
                return ResourceManager.GetString("FilterImageFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пакет|*.pmc.
        /// </summary>
        public static string FilterPackage {
            get {
                return ResourceManager.GetString("FilterPackage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл XPS|*.xps.
        /// </summary>
        public static string FilterXps {
            get {
                return ResourceManager.GetString("FilterXps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CPU Frequency:.
        /// </summary>
        public static string HardwareInfo_CPU_Frequency {
            get {
                return ResourceManager.GetString("HardwareInfo_CPU_Frequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CPU Description:.
        /// </summary>
        public static string HardwareInfo_Description {
            get {
                return ResourceManager.GetString("HardwareInfo_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Buffer Size:.
        /// </summary>
        public static string HardwareInfo_Memory {
            get {
                return ResourceManager.GetString("HardwareInfo_Memory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CPU Name:.
        /// </summary>
        public static string HardwareInfo_Name {
            get {
                return ResourceManager.GetString("HardwareInfo_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Physical cores:.
        /// </summary>
        public static string HardwareInfo_NumberOfCores {
            get {
                return ResourceManager.GetString("HardwareInfo_NumberOfCores", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Screen Refresh Rate:.
        /// </summary>
        public static string HardwareInfo_ScreenRefreshRate {
            get {
                return ResourceManager.GetString("HardwareInfo_ScreenRefreshRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Video Processor:.
        /// </summary>
        public static string HardwareInfo_Socket {
            get {
                return ResourceManager.GetString("HardwareInfo_Socket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Resolution:.
        /// </summary>
        public static string HardwareInfo_VideoMode {
            get {
                return ResourceManager.GetString("HardwareInfo_VideoMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Контрольная сумма.
        /// </summary>
        public static string Hash_Value {
            get {
                return ResourceManager.GetString("Hash_Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аккаунты.
        /// </summary>
        public static string HeaderAccounts {
            get {
                return ResourceManager.GetString("HeaderAccounts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сертификат.
        /// </summary>
        public static string HeaderAccountsCertificate {
            get {
                return ResourceManager.GetString("HeaderAccountsCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя.
        /// </summary>
        public static string HeaderAccountsName {
            get {
                return ResourceManager.GetString("HeaderAccountsName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль.
        /// </summary>
        public static string HeaderAccountsPassword {
            get {
                return ResourceManager.GetString("HeaderAccountsPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Привилегии.
        /// </summary>
        public static string HeaderAccountsPriviliges {
            get {
                return ResourceManager.GetString("HeaderAccountsPriviliges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку с названием компании.
        /// </summary>
        public static string HeaderCompanyName {
            get {
                return ResourceManager.GetString("HeaderCompanyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Список исполняемых файлов.
        /// </summary>
        public static string HeaderExecList {
            get {
                return ResourceManager.GetString("HeaderExecList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Протокол.
        /// </summary>
        public static string HeaderProtocol {
            get {
                return ResourceManager.GetString("HeaderProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Помощь.
        /// </summary>
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите номер протокола....
        /// </summary>
        public static string Input_Protocol_Number {
            get {
                return ResourceManager.GetString("Input_Protocol_Number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string InputBox_Cancel {
            get {
                return ResourceManager.GetString("InputBox_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подпись!.
        /// </summary>
        public static string InputBox_EnterPassword {
            get {
                return ResourceManager.GetString("InputBox_EnterPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите имя шаблона: .
        /// </summary>
        public static string InputBox_InputTemplate {
            get {
                return ResourceManager.GetString("InputBox_InputTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ок.
        /// </summary>
        public static string InputBox_Ok {
            get {
                return ResourceManager.GetString("InputBox_Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подпись, выбирите сертификат.
        /// </summary>
        public static string InputBox_SelectSertificate {
            get {
                return ResourceManager.GetString("InputBox_SelectSertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Комментарий к перерыву в работе прибора.
        /// </summary>
        public static string InterruptionComment {
            get {
                return ResourceManager.GetString("InterruptionComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Причина перерыва в работе прибора.
        /// </summary>
        public static string InterruptionReason {
            get {
                return ResourceManager.GetString("InterruptionReason", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Горизонтальная ориентация.
        /// </summary>
        public static string IsLandscapeOrientation {
            get {
                return ResourceManager.GetString("IsLandscapeOrientation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Список причин перерывов в работе прибора.
        /// </summary>
        public static string ListInterruptionReasons {
            get {
                return ResourceManager.GetString("ListInterruptionReasons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите пароль для сертификата.
        /// </summary>
        public static string MainWindow_GetCertificate_Password {
            get {
                return ResourceManager.GetString("MainWindow_GetCertificate_Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно продолжить из-за истечения срока действия сертификата.
        /// </summary>
        public static string MainWindow_GetValidCertificate_Expiration_Date {
            get {
                return ResourceManager.GetString("MainWindow_GetValidCertificate_Expiration_Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить изображение из буфера обмена.
        /// </summary>
        public static string MenuInsertImageFromClipboard {
            get {
                return ResourceManager.GetString("MenuInsertImageFromClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить изображение из файла.
        /// </summary>
        public static string MenuInsertImageFromFile {
            get {
                return ResourceManager.GetString("MenuInsertImageFromFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Такой файл уже добавлен.
        /// </summary>
        public static string NameFileAlreadyAdded {
            get {
                return ResourceManager.GetString("NameFileAlreadyAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание нового шаблона....
        /// </summary>
        public static string NewTemplate {
            get {
                return ResourceManager.GetString("NewTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан номер протокола.
        /// </summary>
        public static string No_Protocol_Number {
            get {
                return ResourceManager.GetString("No_Protocol_Number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кол-во страниц.
        /// </summary>
        public static string Number_Of_Pages {
            get {
                return ResourceManager.GetString("Number_Of_Pages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть протокол квалификации.
        /// </summary>
        public static string OpenProtocolQualification {
            get {
                return ResourceManager.GetString("OpenProtocolQualification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Страница.
        /// </summary>
        public static string Page {
            get {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставить изображение из буфера обмена.
        /// </summary>
        public static string PasteImage_FromClipboard {
            get {
                return ResourceManager.GetString("PasteImage_FromClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Object to be Qualified.
        /// </summary>
        public static string QualificationObject {
            get {
                return ResourceManager.GetString("QualificationObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сертификат (root) не найден. Добавьте ваше приложение в исключения: ваш антивирус/firewall, файл hosts и т.п..
        /// </summary>
        public static string Root_Certificate_NotFound {
            get {
                return ResourceManager.GetString("Root_Certificate_NotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет ресурс с описанием корневого сертификата запроса.
        /// </summary>
        public static byte[] rootCA {
            get {
                return ((byte[])(ResourceManager.GetObject("rootCA", resourceCulture)));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RSD.
        /// </summary>
        public static string RSD {
            get {
                return ResourceManager.GetString("RSD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить результирующий документ.
        /// </summary>
        public static string SaveDocumentXps {
            get {
                return ResourceManager.GetString("SaveDocumentXps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить протокол.
        /// </summary>
        public static string SaveProtocolQualification {
            get {
                return ResourceManager.GetString("SaveProtocolQualification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить XPS как PDF.
        /// </summary>
        public static string SaveXpsAsPdf {
            get {
                return ResourceManager.GetString("SaveXpsAsPdf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите причину перерыва в работе прибора.
        /// </summary>
        public static string SpecifyReasonInterruption {
            get {
                return ResourceManager.GetString("SpecifyReasonInterruption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начат.
        /// </summary>
        public static string Started {
            get {
                return ResourceManager.GetString("Started", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку с заголовком окна.
        /// </summary>
        public static string Window_Title {
            get {
                return ResourceManager.GetString("Window.Title", resourceCulture);
            }
        }
    }
}
