namespace Welnovel.Analytic31.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ресурсов .ResX, а затем перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.Properties.Resources", typeof(Resources).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Icon, аналогичного (Значок).
        /// </summary>
        internal static System.Drawing.Icon Analytic31Icon {
            get {
                object obj = ResourceManager.GetObject("Analytic31Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Icon, аналогичного (Значок).
        /// </summary>
        internal static System.Drawing.Icon Analytic31IconOnline {
            get {
                object obj = ResourceManager.GetObject("Analytic31IconOnline", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Не найдена корневая папка Аналитика 3 {0}. Необходимо переустановить программу..
        /// </summary>
        internal static string App_OnStartup_Не_найдена_корневая_папка_Аналитика_3__0___Необходимо_переустановить_программу_ {
            get {
                return ResourceManager.GetString("App_OnStartup_Не_найдена_корневая_папка_Аналитика_3__0___Необходимо_переустановить_" +
                        "программу_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Целостность программы нарушена! Приложение будет закрыто..
        /// </summary>
        internal static string App_OnStartup_Целостность_программы_нарушена__Приложение_будет_закрыто_ {
            get {
                return ResourceManager.GetString("App_OnStartup_Целостность_программы_нарушена__Приложение_будет_закрыто_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Connected {
            get {
                object obj = ResourceManager.GetObject("Connected", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки.
        /// </summary>
        internal static string ImportantNotes {
            get {
                return ResourceManager.GetString("ImportantNotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Аналитик.
        /// </summary>
        internal static string MainWindow_MainWindow_Аналитик_ {
            get {
                return ResourceManager.GetString("MainWindow_MainWindow_Аналитик_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Программа &apos;Аналитик 31&apos; успешно зарегистрирована.
        /// </summary>
        internal static string MainWindow_OnInitialized_Программа__Аналитик_31__успешно_зарегистрирована {
            get {
                return ResourceManager.GetString("MainWindow_OnInitialized_Программа__Аналитик_31__успешно_зарегистрирована", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap NotReady {
            get {
                object obj = ResourceManager.GetObject("NotReady", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Record {
            get {
                object obj = ResourceManager.GetObject("Record", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SplashScreenEn {
            get {
                object obj = ResourceManager.GetObject("SplashScreenEn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SplashScreenRu {
            get {
                object obj = ResourceManager.GetObject("SplashScreenRu", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SplashScreenZh {
            get {
                object obj = ResourceManager.GetObject("SplashScreenZh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на {0}
        ///Дата:    {1}.
        /// </summary>
        internal static string TitleConverter_Convert__0_Дата___1_ {
            get {
                return ResourceManager.GetString("TitleConverter_Convert__0_Дата___1_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на {0}
        ///Метод:   {1}.
        /// </summary>
        internal static string TitleConverter_Convert__0_Метод___1_ {
            get {
                return ResourceManager.GetString("TitleConverter_Convert__0_Метод___1_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на {0}
        ///Проба:  {1}.
        /// </summary>
        internal static string TitleConverter_Convert__0_Проба____1__ {
            get {
                return ResourceManager.GetString("TitleConverter_Convert__0_Проба____1__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на {0}
        ///Проект: {1}.
        /// </summary>
        internal static string TitleConverter_Convert__0_Проект____1__ {
            get {
                return ResourceManager.GetString("TitleConverter_Convert__0_Проект____1__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на {0}
        ///Хроматограмма: {1}{2}.
        /// </summary>
        internal static string TitleConverter_Convert__0_Хроматограмма {
            get {
                return ResourceManager.GetString("TitleConverter_Convert__0_Хроматограмма", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Неизвестное расширение.
        /// </summary>
        internal static string TitleConverter_Convert_Неизвестное_расширение {
            get {
                return ResourceManager.GetString("TitleConverter_Convert_Неизвестное_расширение", resourceCulture);
            }
        }
    }
}
