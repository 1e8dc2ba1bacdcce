/*
 * Extension helpers for the AS3DU device: a spaced hex dump of byte arrays for logs, sorting of
 * AS3DUError values into fatal, extended fatal and numbered positioning errors, and display text
 * for enum values. Display text is looked up first in the project's resources under a
 * "TypeName_ValueName" key and falls back to the enum's type converter. The error sets are fixed
 * static arrays tested with Contains, and one error may sit in more than one set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.ASAN.Properties;

using System.Text;
using System.Resources;

namespace Welnovel.Periphery.ASAN
{
    /// <summary>
    /// Вспомогательные расширения для классов AlS3DU
    /// </summary>
    static class AS3DUHelper
    {
        /// <summary>
        /// Вывести содержимое массива в НЕХ с пробелами
        /// </summary>
        public static string ToHex(this byte[] ar)
        {
            // Null and empty arrays get distinct markers, "-" and "[]", so a log shows which one
            // was passed.
            if (ar == null)
            {
                return "-";
            }
            if (ar.Length == 0)
            {
                return "[]";
            }
            StringBuilder sb = new StringBuilder();
            // Every byte is followed by a space, so a two-byte array gives two hex groups and ends
            // with a trailing space.
            foreach (byte b in ar)
            {
                sb.Append(b.ToHex());
                sb.Append(" ");
            }
            return sb.ToString();
        }

        static AS3DUError[] fatalErrors = new[]
                                              {
                                                  AS3DUError.FatalNeedle,
                                                  AS3DUError.FatalCarrTop,
                                                  AS3DUError.FatalTouch,
                                                  AS3DUError.FatalAxisX,
                                                  AS3DUError.FatalAxisY };

        /// <summary>
        /// Устанавливает, является ошибка фатальной - то есть не может быть исправлена пользователем
        /// </summary>
        public static bool IsFatalError(this AS3DUError error)
        {
            // Besides the listed codes, any raw code from 1 to 19 counts as fatal: code 5 is
            // fatal, code 0 is not, and code 20 is fatal only if it is in fatalErrors.
            var code = (byte)error;
            return fatalErrors.Contains(error) || (code > 0 && code < 20);
        }

        private static AS3DUError[] fatalErrors2 = new[]
        {
            AS3DUError.ErrWasteUp,
            AS3DUError.ErrWasteDown,
            AS3DUError.ErrASIUp,
            AS3DUError.ErrASIDown,
            AS3DUError.ErrWashAUp,
            AS3DUError.ErrWashADown
        };

        /// <summary>
        /// Устанавливает, является ошибка фатальной - то есть не может быть исправлена пользователем
        /// </summary>
        public static bool IsFatalError2(this AS3DUError error)
        {
            // Extends IsFatalError: everything it treats as fatal stays fatal, and the waste, ASI
            // and WashA up/down errors are added.
            if (IsFatalError(error))
            {
                return true;
            }
            return fatalErrors2.Contains(error);
        }

        /// <summary>
        /// The ErrWashA and ErrASI errors are also in fatalErrors2, so they can be both numbered
        /// errors and fatal under IsFatalError2.
        /// </summary>
        private static AS3DUError[] numberErrors = new[]
                                                       {
                                                           AS3DUError.ErrVialUp,
                                                           AS3DUError.ErrVialDown,
                                                           AS3DUError.ErrWashAUp,
                                                           AS3DUError.ErrWashADown,
                                                           AS3DUError.ErrASIUp,
                                                           AS3DUError.ErrASIDown,
                                                           AS3DUError.ErrTermUp,
                                                           AS3DUError.ErrTermDown,
                                                           AS3DUError.ErrTermProbeUp,
                                                           AS3DUError.ErrTermProbeDown
                                                       };

        /// <summary>
        /// Устанавливает, относится ли ошибка к ошибкам позиционирования с номером
        /// </summary>
        public static bool IsNumberError(this AS3DUError error)
        {
            return numberErrors.Contains(error);
        }

        private static string DefaultConvert(Enum value)
        {
            // The converter comes from TypeDescriptor for the value's type; if none is found, the
            // plain enum name is returned.
            var tc = TypeDescriptor.GetConverter(value);
            if (tc != null)
            {
                return tc.ConvertToString(value);
            }
            return value.ToString();
        }

        /// <summary>
        /// Получить строковое значение по имени для списка
        /// </summary>
        public static string ConvertToString(this Enum value)
        {
            if (value == null)
            {
                return null;
            }
            // Example: AS3DUError.FatalNeedle gives the key "AS3DUError_FatalNeedle"; a missing or
            // empty resource string falls back to DefaultConvert.
            var key = FormKey(value.GetType(), value.ToString());
            var conv = Resources.ResourceManager.GetString(key);
            if (!string.IsNullOrEmpty(conv))
            {
                return conv;
            }
            return DefaultConvert(value);
        }

        static string FormKey(Type type, string parameterName)
        {
            return string.Format("{0}_{1}", type.Name, parameterName);
        }
    }
}
