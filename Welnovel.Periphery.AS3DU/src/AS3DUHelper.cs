/*
 * Extension helpers for the device: hex text for frames, grouping of error codes into fatal and
 * vial-related sets, and localized enum text.
 */
using System;
using System.Linq;

//ReSharper disable once CheckNamespace
namespace Welnovel.Periphery.AS3DU
{
    internal static class AS3DUHelper
    {
        /// <summary>
        /// Returns "-" for null and "[]" for an empty array; otherwise each byte is followed by a
        /// space, so the result ends with one.
        /// </summary>
        public static string ToHex(this byte[] ar)
        {
            if (ar == null)
                return "-";
            if (ar.Length == 0)
                return "[]";

            var sb = new System.Text.StringBuilder();
            foreach (var b in ar)
            {
                sb.Append(Analytic31.CommonClasses.Utils.ToHex(b));
                sb.Append(" ");
            }
            return sb.ToString();
        }

        private static AS3DUError[] fatalErrors = new[]
            {
                AS3DUError.FatalNeedle, AS3DUError.FatalCarrTop, AS3DUError.FatalTouch, AS3DUError.FatalAxisX, AS3DUError.FatalAxisY, AS3DUError.FatalMetod
            };

        private static AS3DUError[] fatalErrors2 = new[]
            {
                AS3DUError.ErrWasteUp, AS3DUError.ErrWasteDown, AS3DUError.ErrASIUp, AS3DUError.ErrASIDown, AS3DUError.ErrWashAUp, AS3DUError.ErrWashADown
            };

        private static AS3DUError[] numberErrors = new[]
            {
                AS3DUError.ErrVialUp, AS3DUError.ErrVialDown, AS3DUError.ErrWashAUp, AS3DUError.ErrWashADown, 
                AS3DUError.ErrASIUp, AS3DUError.ErrASIDown, AS3DUError.ErrTermUp, AS3DUError.ErrTermDown, 
                AS3DUError.ErrTermProbeUp, AS3DUError.ErrTermProbeDown
            };
        
        /// <summary>
        /// True for the listed fatal codes or for any numeric value from 1 to 19, e.g. 5 is fatal
        /// even if it isn't listed.
        /// </summary>
        public static bool IsFatalError(this AS3DUError error)
        {
            var code = (byte)error;
            return fatalErrors.Contains(error) || code > 0 && code < 20;
        }

        public static bool IsNumberError(this AS3DUError error)
        {
            return numberErrors.Contains(error);
        }
        /// <summary>
        /// Extends IsFatalError with the waste, ASI and wash-A errors; UpdateDeviceError uses it
        /// only for non-warning codes.
        /// </summary>
        public static bool IsFatalError2(this AS3DUError error)
        {
            if (error.IsFatalError())
                return true;
            return fatalErrors2.Contains(error);
        }

        /// <summary>
        /// Created once from this assembly's resources and shared by all callers of
        /// ConvertToString.
        /// </summary>
        private static Analytic31.CommonClasses.SimpleEnumConverter _enumConverter = new Analytic31.CommonClasses.SimpleEnumConverter(Properties.Resources.ResourceManager);

        public static string ConvertToString(this Enum value)
        {
            return _enumConverter.ConvertToString(value);
        }
    }
}
