namespace Welnovel.Converter.Analytic2Plugin.ImageResources
{
    /// <summary>
    /// Strongly typed access to the Analytic2Images resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Analytic2Images
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.Converter.Analytic2Plugin.ImageResources.Analytic2Images", typeof(Analytic2Images).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static global::System.Drawing.Icon anlprojects
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("anlprojects", resourceCulture); }
        }

        public static global::System.Drawing.Icon project
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("project", resourceCulture); }
        }
    }
}
