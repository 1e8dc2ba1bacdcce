/*
 * Finds the file name of a chromatogram, first from its provider string and then from its
 * "FileName" extra.
 */
using System;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Panel.Profile.Helpers
{
	internal static class ChromatogramFileNameHelper
	{
		private const string FileProvider = "file:";
		public const string FileName = "FileName";

		public static string GetFileName(this Chromatogram.Model.Chromatogram chromatogram)
		{
			try
			{
				if(chromatogram == null) return null;
				// A provider written as "file:C:\data\a.chr" yields "C:\data\a.chr"; a provider
				// without the prefix is returned whole.
				var fileName = UnPrefix(chromatogram.Provider);
				if(!string.IsNullOrEmpty(fileName)) return fileName;
				var extra = chromatogram.Extras[FileName];
				if(extra == null) return null;
				var provider = extra.Value as string;
				return string.IsNullOrEmpty(provider)? null : provider;
			}
			catch(Exception)
			{
				// Any failure, such as a missing "FileName" extra that makes the lookup throw, is
				// turned into null.
				return null;
			}
		}

		private static string UnPrefix(string value)
		{
			if(string.IsNullOrEmpty(value)) return value;
			if(value.StartsWith(FileProvider)) return value.Substring(FileProvider.Length);
			return value;
		}
	}
}
