namespace Welnovel.Account.Manager.Properties {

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
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.Account.Manager.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Имена пользователей повторяются:.
        /// </summary>
        internal static string Msg_Duplicates {
            get {
                return ResourceManager.GetString("Msg_Duplicates", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сертификаты (*.pfx)|*.pfx.
        /// </summary>
        internal static string Msg_FileDialogFilter {
            get {
                return ResourceManager.GetString("Msg_FileDialogFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите новый пароль.
        /// </summary>
        internal static string Msg_InputNewPassword {
            get {
                return ResourceManager.GetString("Msg_InputNewPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите пароль.
        /// </summary>
        internal static string Msg_InputPassword {
            get {
                return ResourceManager.GetString("Msg_InputPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Для этого действия нужны права администратора. Войти как администратор?.
        /// </summary>
        internal static string Msg_LoginAsAdmin {
            get {
                return ResourceManager.GetString("Msg_LoginAsAdmin", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь {0}.
        /// </summary>
        internal static string Msg_NewAccount {
            get {
                return ResourceManager.GetString("Msg_NewAccount", resourceCulture);
            }
        }
    }
}
