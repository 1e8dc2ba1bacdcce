using System.ComponentModel;

namespace Welnovel.VirtualChromatograph.Common.Helpers
{
	/// <summary>
	/// The parameter objects of a device taken together: a change in any of them is raised once,
	/// with the changed object as sender.
	/// </summary>
	public class FlatParams
	{
		private readonly object[] _sources;

		public FlatParams(object[] sources, string deviceId)
		{
			_sources = sources;
			foreach (var source in _sources)
			{
				var notifying = source as INotifyPropertyChanged;
				if (notifying != null)
					notifying.PropertyChanged += (sender, e) => ParameterChanged?.Invoke(sender, e);
			}
		}

		public event PropertyChangedEventHandler ParameterChanged;
	}
}
