/*
 * Loads a method package from disk and extracts its instrument mode and channel names. The
 * extension methods return the package, so calls chain as GetPackage(file).GetMode(out
 * mode).GetChannels(out channels). A null package passes through each step, leaving the out values
 * null. Load and read failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.TaskManager.Helpers
{
    public static class MethodHelper
    {
        public static ChromatogramPackage GetMode(this ChromatogramPackage package, out string mode)
        {
            mode = null;
            try
            {
                if (package == null) return null;

                // If reading the chromatogram throws, the error is logged and the package is still
                // returned, with mode left null.
                mode = package.Chromatogram.InstrumentXml;
            }
            catch (Exception e)
            {
                EventsLogger.Error("ModeHelper", e, "{440EB56A-B07D-4FC9-84B6-00D09C289819}");
            }

            return package;
        }

        public static ChromatogramPackage GetPackage(string methodFileName)
        {
            try
            {
                if (!System.IO.File.Exists(methodFileName))
                {
                    EventsLogger.Info("MethodLoader", "Could not find method file {0}.", methodFileName);
                    return null;
                }

                // Only the main chromatogram depth is deserialized; a failure here is logged below
                // and gives null.
                return ChromatogramPackageSerializer.Deserialize(
                                methodFileName,
                                ChromatogramPackageDepth.MainChromatogram
                            );
            }
            catch (Exception e)
            {
                EventsLogger.Error("ModeHelper", e, "{57216406-C8D3-48AA-A2D9-6C7FFDAF7BBC}");
            }

            return null;
        }

        public static ChromatogramPackage GetChannels(this ChromatogramPackage package, out IList<string> channels)
        {
            channels = null;
            if (package == null)
                return null;

            channels =
                package.Chromatogram.Channels.Select(ch => ch.OriginalId ?? ch.Name).ToArray();

            return package;
        }
    }
}
