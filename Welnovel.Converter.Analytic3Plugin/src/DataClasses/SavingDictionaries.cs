/*
 * Mirrors LoadingDictionaries with keys and values swapped for channels and peaks, so strings map
 * to Channel and Peak objects. Components stay string to string, and all three start empty.
 */
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
	public class SavingDictionaries
	{
		public SavingDictionaries()
		{
			Channels = new Dictionary<string, Channel>();
			Peaks = new Dictionary<string, Peak>();
			Components = new Dictionary<string, string>();
		}

		public Dictionary<string, Channel> Channels { get; private set; }
		public Dictionary<string, Peak> Peaks { get; private set; }
		public Dictionary<string, string> Components { get; private set; }
	}
}
