using System;
using System.Text;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.AS2M18.Properties;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M18
{
    internal static class AS18Helper
    {
        /// <summary>
        /// Null renders as "-" and empty as "[]"; otherwise each byte is followed by a space,
        /// including the last one.
        /// </summary>
        public static string ToHex(this byte[] ar)
        {
            if (ar == null)
                return "-";

            if(ar.Length == 0)
                return "[]";

            var sb = new StringBuilder();

            foreach (byte b in ar)
            {
                sb.Append(Utils.ToHex(b));
                sb.Append(" ");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Codes 1–19 are the fatal range; None (0) is not fatal.
        /// </summary>
        public static bool IsFatalError(this AS18Error error)
        {
            byte b = (byte)error;
            return b > 0 && b < 20;
        }
        /// <summary>
        /// Everything except None and ErrGHNotReady counts as fatal here. Used for non-temporary
        /// errors.
        /// </summary>
        public static bool IsFatalError2(this AS18Error error)
        {
            if (error.IsFatalError())
                return true;

            return error != AS18Error.ErrGHNotReady;
        }

        private static readonly SimpleEnumConverter _enumConverter = new SimpleEnumConverter(Resources.ResourceManager);

        /// <summary>
        /// Localized text comes from resources named after the enum type and value, e.g.
        /// AS18Error_ErrASPos.
        /// </summary>
        public static string ConvertToString(this Enum value)
        {
            return _enumConverter.ConvertToString(value);
        }
    }

    /// <summary>
    /// Values match the device's byte codes; fatal errors occupy 1–19, so new fatal codes must stay
    /// below 20.
    /// </summary>
    public enum AS18Error
    {
        None = 0,

        // 1)	фатальная ошибка датчика иглы
        FatalNeedle,

        // 2)	фатальная ошибка верхнего датчика каретки
        FatalCarrTop,

        // 3)	фатальная ошибка нижнего датчика каретки
        FatalCarrBot,

        // 4)	фатальная ошибка датчика старта кассеты
        FatalCasseteStart,

        // 5)	фатальная ошибка при чтении/записи счетчика проб
        FatalCasseteCount,

        // 20)	сбой позиционирования иглы во время работы автосамлера
        ErrASPos = 20,

        // 21)	сбой работы с головой дозатора
        ErrGHNotReady,

        // 22)	сбой положения шприца
        ErrSyrPosUp,

        // 23)	переполнение (уход иглы в воздух во время дозирования)
        ErrSyrPosDown,

        // 24)	сбой выполнения задания
        ErrMetod,
    }
}
