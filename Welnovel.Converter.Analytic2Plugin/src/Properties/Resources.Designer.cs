namespace Welnovel.Converter.Analytic2Plugin.Properties
{
    /// <summary>
    /// Strongly typed access to the Resources resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.Converter.Analytic2Plugin.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Analytic
        {
            get { return ResourceManager.GetString("Analytic", resourceCulture); }
        }

        public static string Format
        {
            get { return ResourceManager.GetString("Format", resourceCulture); }
        }

        public static string FRIENDLY_NAME
        {
            get { return ResourceManager.GetString("FRIENDLY_NAME", resourceCulture); }
        }

        public static string Projects
        {
            get { return ResourceManager.GetString("Projects", resourceCulture); }
        }
    }
}
