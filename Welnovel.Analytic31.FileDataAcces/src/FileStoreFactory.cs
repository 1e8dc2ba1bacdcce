/*
 * Claims provider strings in file-provider form or as rooted paths, and builds FileStore and
 * FileDataProvider instances for them.
 */
using System;
using System.IO;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.FileDataAcces
{
	public class FileStoreFactory : IDataStoreFactory
	{
		public bool CheckSupport(string providerString)
		{
			try
			{
				if (string.IsNullOrEmpty(providerString))
				{
					return false;
				}
				if (FileDataUtils.IsFileProviderString(providerString))
				{
					return true;
				}
				// The length check keeps one-character strings such as "\" out; "C:" passes.
				return providerString.Length >= 2 && Path.IsPathRooted(providerString);
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, false);
				return false;
			}
		}

		public IDataStore CreateDataStore(string providerString)
		{
			return new FileStore(providerString);
		}

		public IDataProvider CreateDataProvider(IDataProvider provider)
		{
			// Only a FileDataProvider input yields a new provider; any other input gives null.
			if (!(provider is FileDataProvider))
			{
				return null;
			}
			return new FileDataProvider();
		}

		public IDataProvider CreateDataProvider()
		{
			return new FileDataProvider();
		}

		public string CleanString(string providerString)
		{
			return FileDataUtils.GetFileNameFromProviderInfo(providerString);
		}
	}
}
