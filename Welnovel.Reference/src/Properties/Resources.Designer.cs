namespace Welnovel.Reference.Properties
{
    using System;

    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    var temp = new global::System.Resources.ResourceManager("Welnovel.Reference.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        internal static byte[] Basic
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("Basic", resourceCulture)));
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Duplicate name(s) of list
        ///.
        /// </summary>
        internal static string Error_Duplicates
        {
            get
            {
                return ResourceManager.GetString("Error_Duplicates", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Name of list must not be empty
        ///.
        /// </summary>
        internal static string Error_EmptyName
        {
            get
            {
                return ResourceManager.GetString("Error_EmptyName", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки с таблицей распределения Фишера (95%).
        /// </summary>
        internal static string Fisher_95
        {
            get
            {
                return ResourceManager.GetString("Fisher_95", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки с таблицей распределения Фишера (99%).
        /// </summary>
        internal static string Fisher_99
        {
            get
            {
                return ResourceManager.GetString("Fisher_99", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки с таблицей распределения Фишера (99.9%).
        /// </summary>
        internal static string Fisher_99_9
        {
            get
            {
                return ResourceManager.GetString("Fisher_99_9", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки с таблицей распределения Стьюдента.
        /// </summary>
        internal static string Student
        {
            get
            {
                return ResourceManager.GetString("Student", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        internal static byte[] Verify
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("Verify", resourceCulture)));
            }
        }
    }
}
