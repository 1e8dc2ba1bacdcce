/*
 * Markup extension that gives all values of the enum type passed to it, for example as a list's
 * items source.
 */
namespace Welnovel.Msd.Tuner.Helpers
{
    using System;
    using System.Windows.Markup;

    public class EnumValuesExtension : MarkupExtension
    {
        private readonly Type _type;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Enum.GetValues(_type);
        }

        public EnumValuesExtension(Type type)
        {
            _type = type;
        }
    }
}
