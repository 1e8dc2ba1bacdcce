/*
 * Markup extension that returns every value of the enum type given to its constructor, as an array
 * for XAML lists.
 */
using System;
using System.Windows.Markup;

namespace Welnovel.Chromatogram.Air.Process.UI.Helpers
{
    public class EnumValuesExtension : MarkupExtension
    {
        private readonly Type _type;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Enum.GetValues throws if the stored type is not an enum.
            return Enum.GetValues(_type);
        }

        public EnumValuesExtension(Type type)
        {
            _type = type;
        }
    }
}
