/*
 * Loads chromatogram method packages from disk, saves them, and reads the instrument mode and the
 * channel list out of a loaded package. GetMode and GetChannels are extensions that return the
 * package they receive, so they can be chained after GetPackage; a null package passes through and
 * leaves the out value null. Method file names come from a sample's project: a relative name is
 * resolved inside the project, and the instrument method is tried before the general method name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Analysing.Helpers
{
	public static class MethodHelper
	{
		public static ChromatogramPackage GetMode(this ChromatogramPackage package, out string mode)
		{
			mode = null;
			try
			{
				if (package == null)
					return null;
				mode = package.Chromatogram.InstrumentXml;
			}
			catch (Exception ex)
			{
				EventsLogger.Error("ModeHelper", ex, "{440EB56A-B07D-4FC9-84B6-00D09C289819}");
			}
			return package;
		}

		public static ChromatogramPackage GetPackage(string methodFileName)
		{
			try
			{
				if (!File.Exists(methodFileName))
				{
					EventsLogger.Info("MethodLoader", "Could not find method file {0}.", methodFileName);
					return null;
				}

				ChromatogramPackage package = null;
				// Loading repeats once a second for as long as the file reports busy, with no
				// limit on attempts; any other exception is logged and yields null.
				while (package == null)
				{
					try
					{
						package = FileDataUtils.Load(methodFileName, ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties, true);
					}
					catch (FileBusyException ex)
					{
						Thread.Sleep(1000);
						EventsLogger.Error("MethodHelper", ex, "{2DE3B8F2-E698-4C41-8B93-E695274F9924}");
					}
				}
				return package;
			}
			catch (Exception ex)
			{
				EventsLogger.Error("ModeHelper", ex, "{57216406-C8D3-48AA-A2D9-6C7FFDAF7BBC}");
			}
			return null;
		}

		public static void SavePackage(ChromatogramPackage package, string fileName)
		{
			ChromatogramPackageSerializer.Serialize(package, fileName, DataFormat.Proprietary, ChromatogramPackageDepth.MainChromatogram, CompressionOption.Normal);
		}

		public static ChromatogramPackage GetChannels(this ChromatogramPackage package, out IList<string> channels)
		{
			channels = null;
			if (package == null)
				return null;
			// A channel's OriginalId is preferred, and its Name is used when that is null.
			channels = package.Chromatogram.Channels.Select(ch => ch.OriginalId ?? ch.Name).ToArray();
			return package;
		}

		public static string GetMethodFileName(IAnalysisSampleInfo sampleInfo, Func<IAnalysisSampleInfo, string> getMethod)
		{
			var mfn = getMethod(sampleInfo);
			// Both the method name and the sample's project must be non-empty, otherwise null is
			// returned.
			if (string.IsNullOrEmpty(mfn) == false && string.IsNullOrEmpty(sampleInfo.Project) == false)
			{
				if (Path.IsPathRooted(mfn) == false)
					return Project.GetMethodFullName(sampleInfo.Project, mfn);
				return mfn;
			}
			return null;
		}

		public static string GetInstrumentMethodFileName(IAnalysisSampleInfo sampleInfo)
		{
			var methodFileName = GetMethodFileName(sampleInfo, info => info.InstrumentMethod);
			if (methodFileName == null)
				methodFileName = GetMethodFileName(sampleInfo, info => info.GetMethodName());
			return methodFileName;
		}
	}
}
