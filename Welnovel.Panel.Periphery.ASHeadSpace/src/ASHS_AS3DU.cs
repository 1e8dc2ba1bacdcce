/*
 * Decodes a device error report, picks its severity and logs one message for it.
 */
using System;
using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.Periphery.ASHeadSpace {
	public static class ASHS_AS3DU {
		/// <summary>
		/// data needs at least three bytes: data[1] holds a fatal flag in bit 7 and the code in
		/// bits 0–6, and data[2] holds a vial number. For 0x85 the flag is set and the code is 5,
		/// which IsFatalError accepts, so the result is FatalError. Code 0 gives None even when the
		/// flag is set, and a message is logged in every case.
		/// </summary>
		public static ErrorCode UpdateDeviceError(byte[] data) {
			var bErr = data[1];
			var bVial = data[2];
			var fatal = bErr > 127;
			var bError = bErr & 127;
			var error = (AS3DUError) bError;

			const string s0 = "ОШИБКА '{0}'";
			string err = null;
			string msg = null;
			if (Enum.IsDefined(typeof (AS3DUError), error)) {
				err = string.Format(s0, error.ConvertToString());
				msg = string.Format(Properties.Resources.AS3DUDevice_UpdateDeviceError_Ошибка__0_, error.ConvertToString());
			}
			else {
				err = string.Format(s0, data.ToHex()) + " (" + bError + ")";
				msg = string.Format(Properties.Resources.AS3DUDevice_UpdateDeviceError_Неопознанная_ошибка__0_, error);
			}

			ErrorCode result;
			if (error == 0) {
				result = ErrorCode.None;
			} else if (fatal) {
				result = error.IsFatalError() ? ErrorCode.FatalError : ErrorCode.DeviceError;
			} else {
				result = error.IsFatalError2() ? ErrorCode.FatalError : ErrorCode.IoError;
			}

			if (error.IsNumberError()) {
				var n = " [" + bVial + "]";
				msg += n;
				err += n;
			}

			var f = result == ErrorCode.FatalError ? Properties.Resources.AS3DUDevice_UpdateDeviceError__фатальная : string.Empty;

			ASCommon.ASStatic.Host.LogMessage(PeripheryLogMessageType.Error, msg + f);
			return result;
		}
	}
}
