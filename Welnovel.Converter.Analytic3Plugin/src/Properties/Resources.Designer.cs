namespace Welnovel.Converter.Analytic3Plugin.Properties
{
    using System;

    /// <summary>
    /// Строго типизированный класс ресурсов для поиска локализованных строк и т.д.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.Converter.Analytic3Plugin.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Перезаписывает свойство CurrentUICulture текущего потока для всех обращений к ресурсам.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static global::System.Drawing.Icon anlprojects
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("anlprojects", resourceCulture); }
        }

        public static string Format
        {
            get { return ResourceManager.GetString("Format", resourceCulture); }
        }

        public static string FRIENDLY_NAME
        {
            get { return ResourceManager.GetString("FRIENDLY_NAME", resourceCulture); }
        }

        public static string LoadingError
        {
            get { return ResourceManager.GetString("LoadingError", resourceCulture); }
        }

        public static string NewProject
        {
            get { return ResourceManager.GetString("NewProject", resourceCulture); }
        }

        public static global::System.Drawing.Icon project
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("project", resourceCulture); }
        }

        public static string Projects
        {
            get { return ResourceManager.GetString("Projects", resourceCulture); }
        }

        public static string Recording
        {
            get { return ResourceManager.GetString("Recording", resourceCulture); }
        }
    }
}
