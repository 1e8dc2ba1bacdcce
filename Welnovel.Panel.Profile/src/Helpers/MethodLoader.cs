/*
 * Loads a method package from a file, remembers its name as the last method, turns on its channels
 * in a profile and sends its instrument configuration to the device.
 */
using System.Collections.Generic;
using System.IO;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.TaskManager.Helpers;

namespace Welnovel.Panel.Profile.Helpers
{
	internal static class MethodLoader
	{
		private static void ActivateChannels(IList<string> channels , Profile profile)
		{
			if(channels == null || channels.Count == 0) return;
			// Channels are activated on the profile's first session, so the profile needs at least
			// one session.
			profile.ActivateChannels(channels , profile.Sessions.Items[0]);
		}

		public static void LoadMethod(Profile profile , string fileName)
		{
			// A missing file leaves the last method name and the profile unchanged.
			if(!File.Exists(fileName)) return;
			IList<string> channels;
			var package = MethodHelper.GetChannels(MethodHelper.GetPackage(fileName) , out channels);
			// The name is recorded even when no profile is given.
			LastMethodHelper.Instance.LastMethod = Path.GetFileName(fileName);
            if (profile == null) return;
			ActivateChannels(channels , profile);
			if(profile.Instrument == null) return;
			// The configuration is sent on a worker thread, and the mode XML must be set before
			// method 0 is run.
			PanelThreadHelper.QueueUserWorkItem(() =>
		            {
                        profile.Instrument.SetModeXml(ModeType.Config, package.Chromatogram.InstrumentXml);
                        profile.Instrument.RunMethod(0);
		            });
		}
	}
}
