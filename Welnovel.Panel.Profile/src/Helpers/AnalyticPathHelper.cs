/*
 * Reads the installed analyzer path from the local machine registry.
 */
using Microsoft.Win32;

namespace Welnovel.Panel.Profile.Helpers
{
	internal static class AnalyticPathHelper
	{
		public static string Analytic3Path
		{
			get
			{
				using(var rootKey = Registry.LocalMachine)
				using(var subKey = rootKey.OpenSubKey(@"Software\Welnovel\Analytic30"))
					return subKey == null? null : subKey.GetValue("Path") as string;
			}
		}
	}
}
