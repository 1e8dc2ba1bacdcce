/*
 * An observable list of Params tied to the ChromatographDevice passed to the constructor, which is
 * the only place Device is set.
 */
using System.Diagnostics;
using System.Windows.Threading;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using System.Collections.ObjectModel;

namespace Welnovel.Panel.Analysing
{
	[DebuggerDisplay("OwnerDevice-{Device}; Count-{Count}")]
	public class DeviceParamsCollection : ObservableCollection<Param>
	{
		public DeviceParamsCollection(ChromatographDevice device)
		{
			Device = device;
		}

		public ChromatographDevice Device { get; private set; }
	}
}
