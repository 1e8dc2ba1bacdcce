using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Welnovel.ServicesGuardian
{
	/// <summary>
	/// Unit of use to others functions for acces to windows registry
	/// </summary>
	public static class RegistryHelper
	{
		#region CONST

		/// <summary>
		/// Every value name under this HKLM key is a service to watch. The value data is never
		/// read.
		/// </summary>
		private const string Root = @"Software\Welnovel\Services";

		#endregion

		public static T GetValue<T>(string path, string valuePath)
		{
			using (var key = Registry.LocalMachine)
			using (var subkey = key.OpenSubKey(path))
			{
				if (subkey == null)
					return default(T);

				object value = subkey.GetValue(valuePath);
				// A missing key or value gives default(T). ChangeType throws if the data cannot
				// convert to T.
				return value != null ? (T) Convert.ChangeType(value, typeof (T)) : default(T);
			}
		}

		/// <summary>
		/// Функция производит загрузку перечня служб, установленых в системе.
		/// </summary>
		public static IEnumerable<string> GetInstalledServices()
		{
			using (var key = Registry.LocalMachine)
			using (var subkey = key.OpenSubKey(Root))
			{
				if (subkey == null)
					return new string[0];
				// Returns an empty array when the key is absent.
				return subkey.GetValueNames();
			}
		}
	}
}
