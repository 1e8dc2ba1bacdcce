/*
 * Maps group display text to GasGroup values and back through the type converter registered for
 * GasGroup, so both directions use the same text.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    internal static class GasGroupHelper
    {
        private static readonly TypeConverter Converter = TypeDescriptor.GetConverter(typeof(GasGroup));

        public static GasGroup ToGasGroup(this string groupStr)
        {
            if (string.IsNullOrEmpty(groupStr))
                return GasGroup.GrUnknowns;
            // Null or empty text gives GrUnknowns; otherwise enum values are tried in order with
            // case-sensitive ordinal comparison, the first match wins, and text matching none
            // gives GrNotDeclared.
            GasGroup? group = Enum.GetValues(typeof(GasGroup)).OfType<GasGroup?>().FirstOrDefault(gr => String.Equals(groupStr, (Converter.ConvertToString(gr))));
            return @group ?? GasGroup.GrNotDeclared;
        }

        public static string ToGasGroupStr(this GasGroup gasGroup)
        {
            return Converter.ConvertToString(gasGroup);
        }
    }
}
