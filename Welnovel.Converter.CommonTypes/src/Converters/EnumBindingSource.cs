using System;
using System.Windows.Markup;

namespace Welnovel.Converter.Common.Converters
{
    /// <summary>
    /// The values of an enum, as the items of a list in XAML: {EnumBindingSource {x:Type T}}.
    /// </summary>
    public class EnumBindingSource : MarkupExtension
    {
        public EnumBindingSource(Type enumType)
        {
            EnumType = enumType;
        }

        public Type EnumType { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Enum.GetValues(EnumType);
        }
    }
}
