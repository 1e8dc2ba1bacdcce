/*
 * Finds the DescriptionAttribute text of an enum value by reflection. It returns null when the
 * value is not an enum, matches no member, or its member has no description. ErrorConverter uses
 * it to turn error codes into display text.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    public static class EnumHandler
    {
        /// <summary>
        /// Получить атрибут описания для перечисления.
        /// </summary>
        public static string GetDescription<T>(this T e)
            where T : IConvertible
        {
            if (e is Enum)
            {
                Type type = e.GetType();
                Array values = Enum.GetValues(type);

                // The int loop variable needs an enum whose underlying type is Int32. Other
                // underlying types throw InvalidCastException, which ErrorConverter catches and
                // turns into the plain number.
                foreach (int val in values)
                {
                    if (val == e.ToInt32(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        // When several members share a value, the one GetEnumName returns decides
                        // which attribute is used.
                        var memInfo = type.GetMember(type.GetEnumName(val));
                        var descriptionAttribute = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;

                        if (descriptionAttribute != null)
                        {
                            return descriptionAttribute.Description;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
            return null;
        }
    }
}
