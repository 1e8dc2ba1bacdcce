namespace Welnovel.Chromatogram.Report2.Process.UI.Properties {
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

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Chromatogram.Report2.Process.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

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
        ///   Ищет локализованную строку, похожую на Выбрать файл.
        /// </summary>
        internal static string ActionSelectFile {
            get {
                return ResourceManager.GetString("ActionSelectFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Применить.
        /// </summary>
        internal static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактировать.
        /// </summary>
        internal static string CommonEdit {
            get {
                return ResourceManager.GetString("CommonEdit", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить.
        /// </summary>
        internal static string MenuAdd {
            get {
                return ResourceManager.GetString("MenuAdd", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица компонентов.
        /// </summary>
        internal static string MenuAddComponents {
            get {
                return ResourceManager.GetString("MenuAddComponents", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить.
        /// </summary>
        internal static string MenuDelete {
            get {
                return ResourceManager.GetString("MenuDelete", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выводить итоги.
        /// </summary>
        internal static string MenuDisplayTotals {
            get {
                return ResourceManager.GetString("MenuDisplayTotals", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузить настройки.
        /// </summary>
        internal static string MenuLoadSettings {
            get {
                return ResourceManager.GetString("MenuLoadSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Переименовать параметр.
        /// </summary>
        internal static string MenuRenameParameter {
            get {
                return ResourceManager.GetString("MenuRenameParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сбросить настройки.
        /// </summary>
        internal static string MenuReset {
            get {
                return ResourceManager.GetString("MenuReset", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Значащих цифр.
        /// </summary>
        internal static string MenuRoundE {
            get {
                return ResourceManager.GetString("MenuRoundE", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Числа после запятой.
        /// </summary>
        internal static string MenuRoundF {
            get {
                return ResourceManager.GetString("MenuRoundF", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Значащие цифры и число после запятой.
        /// </summary>
        internal static string MenuRoundG {
            get {
                return ResourceManager.GetString("MenuRoundG", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не округлять.
        /// </summary>
        internal static string MenuRoundNone {
            get {
                return ResourceManager.GetString("MenuRoundNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить шаблон по умолчанию.
        /// </summary>
        internal static string MenuSaveFromResource {
            get {
                return ResourceManager.GetString("MenuSaveFromResource", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить настройки.
        /// </summary>
        internal static string MenuSaveSettings {
            get {
                return ResourceManager.GetString("MenuSaveSettings", resourceCulture);
            }
        }
    }
}
