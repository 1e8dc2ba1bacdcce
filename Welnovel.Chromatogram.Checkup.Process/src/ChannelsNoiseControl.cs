/*
 * Observable list of per-channel noise settings, saved as one XML value.
 */
using System.Collections.ObjectModel;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
	public class ChannelsNoiseControl : ObservableCollection<ChannelNoiseControl>
	{
		
	}
}
