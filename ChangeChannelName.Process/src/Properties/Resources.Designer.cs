namespace ChangeChannelName.Properties {
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ChangeChannelName.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Текущее имя канала.
        /// </summary>
        internal static string ChannelNameCurrent {
            get {
                return ResourceManager.GetString("ChannelNameCurrent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Новое имя канала.
        /// </summary>
        internal static string ChannelNameNew {
            get {
                return ResourceManager.GetString("ChannelNameNew", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ПИД.
        /// </summary>
        internal static string DefaultDetector {
            get {
                return ResourceManager.GetString("DefaultDetector", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Переименование каналов хроматограммы.
        /// </summary>
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart.
        /// </summary>
        internal static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Расчеты.
        /// </summary>
        internal static string ProcessGroup {
            get {
                return ResourceManager.GetString("ProcessGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Изменить имя канала.
        /// </summary>
        internal static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Переименование каналов в списке процессов метода запрещено.
        /// </summary>
        internal static string WarnRenameInMetodProhibited {
            get {
                return ResourceManager.GetString("WarnRenameInMetodProhibited", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Переименование каналов во время записи хроматограммы запрещено.
        /// </summary>
        internal static string WarnRenameInRecord {
            get {
                return ResourceManager.GetString("WarnRenameInRecord", resourceCulture);
            }
        }
    }
}
