/*
 * Generic flag operations for enums and integer types. Each operation widens both operands to
 * UInt64, applies the bit operation and converts the result back to T.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Welnovel.Msd.Communication.Helpers
{
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Flag是Helpers命名空间下的一个实用方法类")]
    public static class Flag
    {
        private static UInt64 ToUInt64(object value)
        {
            // A negative value makes Convert.ToUInt64 throw an OverflowException.
            return Convert.ToUInt64(value);
        }

        private static T ChangeType<T>(UInt64 value) where T : struct, IComparable, IFormattable, IConvertible
        {
            var type = typeof(T);
            // Enums are rebuilt with Enum.ToObject and other types go through Convert.ChangeType,
            // so the boxed result can be cast back to T.
            return (T)(type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type));
        }

        public static T Set<T>(this T value, T flag, Boolean condition) where T : struct, IComparable, IFormattable, IConvertible
        {
            // When condition is false the flag bits are cleared, so value 0b1011 with flag 0b0010
            // gives 0b1001.
            return ChangeType<T>(condition ? ToUInt64(value) | ToUInt64(flag) : ToUInt64(value) & (~ToUInt64(flag)));
        }

        public static T Invert<T>(this T value, T flag) where T : struct, IComparable, IFormattable, IConvertible
        {
            return ChangeType<T>(ToUInt64(value) ^ ToUInt64(flag));
        }

        public static Boolean IsSetAny<T>(this T value, T flags) where T : struct, IComparable, IFormattable, IConvertible
        {
            return (ToUInt64(value) & ToUInt64(flags)) != 0;
        }

        public static Boolean IsSetAll<T>(this T value, T flags) where T : struct, IComparable, IFormattable, IConvertible
        {
            var allFlags = ToUInt64(flags);
            return (ToUInt64(value) & allFlags) == allFlags;
        }
    }
}
