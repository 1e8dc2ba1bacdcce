/*
 * Groups three lookups from channels, peaks and component strings to strings. The constructor
 * creates them all empty, and private setters keep each dictionary instance fixed.
 */
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
	public class LoadingDictionaries
	{
		public LoadingDictionaries()
		{
			Channels = new Dictionary<Channel, string>();
			Peaks = new Dictionary<Peak, string>();
			Components = new Dictionary<string, string>();
		}

		public Dictionary<Channel, string> Channels { get; private set; }
		public Dictionary<Peak, string> Peaks { get; private set; }
		public Dictionary<string, string> Components { get; private set; }
	}
}
