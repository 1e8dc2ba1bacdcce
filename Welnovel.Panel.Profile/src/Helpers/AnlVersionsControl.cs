/*
 * Checks whether the analyzer executable on disk is older than each required build and returns a
 * warning text for the first one it fails, or null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Welnovel.Panel.Profile;
using Welnovel.Panel.Session.Helpers;

namespace Welnovel.Panel.Profile.Helpers
{
	internal static class AnlVersionsControl
	{
		/// <summary>
		/// Each entry pairs a version pattern with a message format whose {0} receives that
		/// pattern; only the last two parts of the pattern are compared.
		/// </summary>
		private static readonly KeyValuePair<string , string>[] Steps = new[]
		                                        {
		                                        	new KeyValuePair<string , string>("x.x.2108.12" , Properties.Resources.AnlVersionsControl_Steps1)
		                                        };

		public static string CheckVersion(Analytic analytic)
		{
			try
			{
				if(analytic == null) return null;
				if(string.IsNullOrEmpty(analytic.Path) || !File.Exists(analytic.Path)) return null;
				// Only files whose path contains "Analytic", in any case, are version-checked; any
				// other existing file yields null.
				if(analytic.Path.IndexOf("Analytic" , StringComparison.InvariantCultureIgnoreCase) >= 0)
				{
					var version = FileVersionInfo.GetVersionInfo(analytic.Path);
					return Steps
						.Where(step => IsTooOld(version.FileVersion , step.Key))
						.Select(step => string.Format(step.Value , step.Key))
						.FirstOrDefault();
				}
				return null;
			}
			catch
			{
				// Any failure, including a malformed or short file version, produces null instead
				// of a warning.
				return null;
			}
		}

		private static bool IsTooOld(string current , string mustHave)
		{
			// Only the third and fourth dotted parts are compared; "3.12.2107.5" gives cur =
			// [2107, 5], which is below [2108, 12], so it is too old.
			var cur = current.Split('.').Skip(2).Select(s => Convert.ToInt32(s)).ToArray();
			var mh = mustHave.Split('.').Skip(2).Select(s => Convert.ToInt32(s)).ToArray();
			if(cur[0] < mh[0]) return true;
			if(cur[0] > mh[0]) return false;
			// A fourth part above 99 is divided by 100 first: "3.12.2108.1200" gives 12, which is
			// not below 12, so it passes.
			var cur1 = cur[1] > 99? cur[1]/100 : cur[1];
			var mh1 = mh[1] > 99? mh[1]/100 : mh[1];
			return cur1 < mh1;
		}
	}
}
