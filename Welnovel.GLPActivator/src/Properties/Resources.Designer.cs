namespace Welnovel.GLPActivator.Properties {
    using System;


    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.GLPActivator.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Внимание.
        /// </summary>
        internal static string MainWindow_Caption_Внимание {
            get {
                return ResourceManager.GetString("MainWindow_Caption_Внимание", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Пожалуйста, запустите программу от имени администратора.
        /// </summary>
        internal static string MainWindow_MainWindow_Пожалуйста__запустите_программу_от_имени_администратора {
            get {
                return ResourceManager.GetString("MainWindow_MainWindow_Пожалуйста__запустите_программу_от_имени_администратора", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Папка для хранения GLP данных:.
        /// </summary>
        internal static string MainWindow_MainWindow_Папка_для_хранения_GLP_данных_ {
            get {
                return ResourceManager.GetString("MainWindow_MainWindow_Папка_для_хранения_GLP_данных_", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите папку для хранения GLP данных.
        /// </summary>
        internal static string MainWindow_Выберите_папку_для_хранения_GLP_данных {
            get {
                return ResourceManager.GetString("MainWindow_Выберите_папку_для_хранения_GLP_данных", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыть.
        /// </summary>
        internal static string MainWindow_CheckSetuped_Закрыть {
            get {
                return ResourceManager.GetString("MainWindow_CheckSetuped_Закрыть", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Установить.
        /// </summary>
        internal static string MainWindow_CheckSetuped_Установить {
            get {
                return ResourceManager.GetString("MainWindow_CheckSetuped_Установить", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Папка для журналов GLP устанавливается один раз и не может быть изменена. Продолжить?.
        /// </summary>
        internal static string MainWindow_WarnMessage {
            get {
                return ResourceManager.GetString("MainWindow_WarnMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не верный путь: {0}.
        /// </summary>
        internal static string MainWindow_Button_ApplyClick_Не_верный_путь___0__ {
            get {
                return ResourceManager.GetString("MainWindow_Button_ApplyClick_Не_верный_путь___0__", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный путь "{0}" пересекается с папкой данных Аналитика 3 "{1}"..
        /// </summary>
        internal static string MainWindow_Button_ApplyClick_Указанный_путь____0____пересекается_с_папкой_данных_Аналитика_3____1___ {
            get {
                return ResourceManager.GetString("MainWindow_Button_ApplyClick_Указанный_путь____0____пересекается_с_папкой_данных_Аналитика_3____1___", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на После установки папка и все её содержимое станет недоступно. Вы уверены что хотите установить журнал GLP в папку "{0}"?.
        /// </summary>
        internal static string MainWindow_Button_ApplyClick_После_установки_папка_и_все_её_содержимое_станет_недоступно__Вы_уверены_что_хотите_установить_журнал_GLP_в_папку___0__ {
            get {
                return ResourceManager.GetString("MainWindow_Button_ApplyClick_После_установки_папка_и_все_её_содержимое_станет_недоступно__Вы_уверены_что_хотите_установить_журнал_GLP_в_папку___0__", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Папка с журналами "{0}" успешно установлена..
        /// </summary>
        internal static string MainWindow_Button_ApplyClick_Папка_с_журналами___0___успешно_установлена_ {
            get {
                return ResourceManager.GetString("MainWindow_Button_ApplyClick_Папка_с_журналами___0___успешно_установлена_", resourceCulture);
            }
        }
    }
}
