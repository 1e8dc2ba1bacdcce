namespace Welnovel.GLPLibrary.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления элемента измените свой ФАЙЛ .ResX и снова запустите ResGen
    // с ключом /str или перестройте свой проект VS.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.GLPLibrary.Properties.Resources", typeof(Resources).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим GLP.
        /// </summary>
        internal static string GLPCommon_GLPCommon_Режим_GLP {
            get {
                return ResourceManager.GetString("GLPCommon_GLPCommon_Режим_GLP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хранение версий.
        /// </summary>
        internal static string GLPCommon_GLPCommon_Хранение_версий {
            get {
                return ResourceManager.GetString("GLPCommon_GLPCommon_Хранение_версий", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вошёл пользователь.
        /// </summary>
        internal static string GLPCommon_Init_Вошёл_пользователь {
            get {
                return ResourceManager.GetString("GLPCommon_Init_Вошёл_пользователь", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вход в учётную запись {0}.
        /// </summary>
        internal static string GLPCommon_Init_Вход_в_учётную_запись___0__ {
            get {
                return ResourceManager.GetString("GLPCommon_Init_Вход_в_учётную_запись___0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вышел пользователь.
        /// </summary>
        internal static string GLPCommon_Init_Вышел_пользователь {
            get {
                return ResourceManager.GetString("GLPCommon_Init_Вышел_пользователь", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменён список пользователей.
        /// </summary>
        internal static string GLPCommon_Init_Изменён_список_пользователей {
            get {
                return ResourceManager.GetString("GLPCommon_Init_Изменён_список_пользователей", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Некорректный ввод пароля.
        /// </summary>
        internal static string GLPCommon_Init_Некорректный_ввод_пароля {
            get {
                return ResourceManager.GetString("GLPCommon_Init_Некорректный_ввод_пароля", resourceCulture);
            }
        }
    }
}
