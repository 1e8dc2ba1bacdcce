namespace Welnovel.ReportHelper.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.ReportHelper.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Функция не задана.
        /// </summary>
        internal static string FunctionNotSet
        {
            get { return ResourceManager.GetString("FunctionNotSet", resourceCulture); }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Кусочно-линейная функция.
        /// </summary>
        internal static string FunctionPiecewise
        {
            get { return ResourceManager.GetString("FunctionPiecewise", resourceCulture); }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Y = Kср∙X.
        /// </summary>
        internal static string FunctionYKmidX
        {
            get { return ResourceManager.GetString("FunctionYKmidX", resourceCulture); }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Y = {0}∙X.
        /// </summary>
        internal static string FunctionYKmidXCalculated
        {
            get { return ResourceManager.GetString("FunctionYKmidXCalculated", resourceCulture); }
        }
    }
}
