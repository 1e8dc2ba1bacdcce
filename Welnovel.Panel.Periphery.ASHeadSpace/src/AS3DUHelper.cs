/*
 * Extension helpers that format byte arrays for logs, sort device error codes into fatal and
 * counted groups, and turn enum values into display text. The error sets feed the checks that
 * ASHS_AS3DU.UpdateDeviceError uses to choose a severity. ConvertToString tries a resource string
 * first and only then falls back to the enum's type converter.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

// ReSharper disable once CheckNamespace
namespace Welnovel.Panel.Periphery.ASHeadSpace {
	internal static class AS3DUHelper {
		/// <summary>
		/// Null gives "-" and an empty array gives "[]". Otherwise every byte is followed by one
		/// space, so the result ends with a space.
		/// </summary>
		public static string ToHex(this byte[] ar) {
			if (ar == null)
				return "-";
			if (ar.Length == 0)
				return "[]";
			var builder = new StringBuilder();
			foreach (var b in ar) {
				builder.Append(ModelCommon.ToHex(b));
				builder.Append(" ");
			}

			return builder.ToString();
		}

		#region AS3DU

		private static readonly AS3DUError[] fatalErrors = new[] {
			AS3DUError.FatalNeedle,
			AS3DUError.FatalCarrTop,
			AS3DUError.FatalTouch,
			AS3DUError.FatalAxisX,
			AS3DUError.FatalAxisY
		};

		private static readonly AS3DUError[] fatalErrors2 = new[] {
			AS3DUError.ErrWasteUp,
			AS3DUError.ErrWasteDown,
			AS3DUError.ErrASIUp,
			AS3DUError.ErrASIDown,
			AS3DUError.ErrWashAUp,
			AS3DUError.ErrWashADown
		};

		private static readonly AS3DUError[] numberErrors = new[] {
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

		public static bool IsFatalError(this AS3DUError error) {
			var b = (byte) error;
			// Any code from 1 to 19 counts as fatal even when it is not in fatalErrors.
			return fatalErrors.Contains(error) || (b > 0 && b < 20);
		}

		public static bool IsNumberError(this AS3DUError error) {
			return numberErrors.Contains(error);
		}

		/// <summary>
		/// This check is wider than IsFatalError: it accepts everything that does plus the six
		/// codes in fatalErrors2.
		/// </summary>
		public static bool IsFatalError2(this AS3DUError error) {
			if (error.IsFatalError())
				return true;

			return fatalErrors2.Contains(error);
		}

		#endregion

		#region Enum

		private static string DefaultConvert(Enum value) {
			var converter = TypeDescriptor.GetConverter(value);
			if (converter != null)
				return converter.ConvertToString(value);
			else
				return value.ToString();
		}

		public static string ConvertToString(this Enum value) {
			if (value == null)
				return null;

			// The key is "TypeName_ValueName", so a resource name must match the enum's type name
			// and member name exactly to be used.
			var key = FormKey(value.GetType(), value.ToString());
			var s = Resources.ResourceManager.GetString(key);
			if (!string.IsNullOrEmpty(s))
				return s;

			return DefaultConvert(value);
		}

		private static string FormKey(Type type, string parameterName) {
			return String.Format("{0}_{1}", type.Name, parameterName);
		}

		#endregion Enum
	}
}
