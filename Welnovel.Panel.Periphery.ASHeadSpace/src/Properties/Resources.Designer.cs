namespace Welnovel.Panel.Periphery.ASHeadSpace.Properties {
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.Periphery.ASHeadSpace.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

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
        ///   Looks up a localized string similar to  фатальная.
        /// </summary>
        public static string AS3DUDevice_UpdateDeviceError__фатальная {
            get {
                return ResourceManager.GetString("AS3DUDevice_UpdateDeviceError__фатальная", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Неопознанная ошибка: {0}.
        /// </summary>
        public static string AS3DUDevice_UpdateDeviceError_Неопознанная_ошибка__0_ {
            get {
                return ResourceManager.GetString("AS3DUDevice_UpdateDeviceError_Неопознанная_ошибка__0_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка: {0}.
        /// </summary>
        public static string AS3DUDevice_UpdateDeviceError_Ошибка__0_ {
            get {
                return ResourceManager.GetString("AS3DUDevice_UpdateDeviceError_Ошибка__0_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Добавить виалу.
        /// </summary>
        public static string ASHeadSpaceCommands_AddVial {
            get {
                return ResourceManager.GetString("ASHeadSpaceCommands_AddVial", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Компилировать.
        /// </summary>
        public static string ASHeadSpaceCommands_Compile {
            get {
                return ResourceManager.GetString("ASHeadSpaceCommands_Compile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Модель из буфера обмена.
        /// </summary>
        public static string ASHeadSpaceCommands_ModelFromClipboard {
            get {
                return ResourceManager.GetString("ASHeadSpaceCommands_ModelFromClipboard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Модель в буфер обмена.
        /// </summary>
        public static string ASHeadSpaceCommands_ModelToClipboard {
            get {
                return ResourceManager.GetString("ASHeadSpaceCommands_ModelToClipboard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Удалить виалу.
        /// </summary>
        public static string ASHeadSpaceCommands_RemoveVial {
            get {
                return ResourceManager.GetString("ASHeadSpaceCommands_RemoveVial", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Время инкубации: {0}.
        /// </summary>
        public static string ASHeadSpacePlugin_GetText_ {
            get {
                return ResourceManager.GetString("ASHeadSpacePlugin_GetText_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Виала: {0}.
        /// </summary>
        public static string ASHeadSpacePlugin_GetText__Виала___0_ {
            get {
                return ResourceManager.GetString("ASHeadSpacePlugin_GetText__Виала___0_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Режим.
        /// </summary>
        public static string ASHeadSpacePlugin_ModeTitle {
            get {
                return ResourceManager.GetString("ASHeadSpacePlugin_ModeTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Даж парофазный.
        /// </summary>
        public static string ASHeadSpacePlugin_Name {
            get {
                return ResourceManager.GetString("ASHeadSpacePlugin_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Виала {0} - пропущена.
        /// </summary>
        public static string ASHeadSpacePlugin_ParseErrorCadr_Виала__0____пропущена {
            get {
                return ResourceManager.GetString("ASHeadSpacePlugin_ParseErrorCadr_Виала__0____пропущена", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Скорость шейкера.
        /// </summary>
        public static string ASHeadSpacePlugin_ShakerSpeed {
            get {
                return ResourceManager.GetString("ASHeadSpacePlugin_ShakerSpeed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Температура шприца.
        /// </summary>
        public static string ASHeadSpacePlugin_SyringeTemp {
            get {
                return ResourceManager.GetString("ASHeadSpacePlugin_SyringeTemp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Температура термостата.
        /// </summary>
        public static string ASHeadSpacePlugin_ThermostatTemp {
            get {
                return ResourceManager.GetString("ASHeadSpacePlugin_ThermostatTemp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Сервисный режим.
        /// </summary>
        public static string ASHeadSpaceService_Title_Сервисный_режим {
            get {
                return ResourceManager.GetString("ASHeadSpaceService_Title_Сервисный_режим", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Последовательность.
        /// </summary>
        public static string Sequence_Title {
            get {
                return ResourceManager.GetString("Sequence_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Задержка меньше {0} мин. Продолжить?.
        /// </summary>
        public static string Sequence_Warning6Message {
            get {
                return ResourceManager.GetString("Sequence_Warning6Message", resourceCulture);
            }
        }
    }
}
