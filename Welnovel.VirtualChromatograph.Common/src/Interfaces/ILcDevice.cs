/*
 * Base device contract: identity, name, a flat parameter set and property-change notifications.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Common.Helpers;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcDevice : INotifyPropertyChanged
	{
		string Id { get; }
		string Name { get; }

		FlatParams Parameters { get; }
	}
}
