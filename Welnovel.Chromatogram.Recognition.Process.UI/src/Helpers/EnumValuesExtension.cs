/*
 * Returns Enum.GetValues of the type given to the constructor as the markup value. A type that is
 * not an enum makes GetValues throw.
 */
using System;
using System.Windows.Markup;

namespace Welnovel.Chromatogram.Recognition.Process.UI.Helpers
{
    public class EnumValuesExtension : MarkupExtension
    {

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Enum.GetValues(_type);
        }
           public EnumValuesExtension( Type type)
           {
               _type = type;
           }

        private readonly Type _type;
    }
}
