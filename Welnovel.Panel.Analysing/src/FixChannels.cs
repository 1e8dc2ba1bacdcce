/*
 * A serializable observable list of FixChannel items, the type ChannelParams.FixChannels
 * deserialises into.
 */
using System;
using System.Collections.ObjectModel;
using Welnovel.Panel.IPC;

namespace Welnovel.Panel.Analysing
{
    [Serializable]
    public class FixChannels : ObservableCollection<FixChannel>
	{
		public FixChannels()
		{
			
		}
	}
}
