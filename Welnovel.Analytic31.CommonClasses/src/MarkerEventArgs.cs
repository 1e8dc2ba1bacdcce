/*
 * Passes marker number adapters to event handlers. The extended form also carries the active
 * channel and the set of visible channels.
 */
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
	public class MarkerEventArgs
	{
		public MarkerEventArgs(IEnumerable<INumberAdapter> numberAdapters)
		{
			NumberAdapters = numberAdapters;
		}

		public IEnumerable<INumberAdapter> NumberAdapters { get; private set; }
	}

	public class MarkerEventArgsEx : MarkerEventArgs
	{
		/// <summary>
		/// The base constructor stores the adapters first, and then the channel data is assigned.
		/// </summary>
		public MarkerEventArgsEx(IEnumerable<INumberAdapter> numberAdapters, Channel activeChannel, IEnumerable<Channel> visibleChannels) : base(numberAdapters)
		{
			ActiveChannel = activeChannel;
			VisibleChannels = visibleChannels;
		}

		public Channel ActiveChannel { get; private set; }

		public IEnumerable<Channel> VisibleChannels { get; private set; }
	}
}
