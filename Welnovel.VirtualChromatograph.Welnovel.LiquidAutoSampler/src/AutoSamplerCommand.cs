using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
	/// <summary>
	/// Command frame: one CommandId packed into a single byte.
	/// </summary>
	public class AutoSamplerCommand : IFrame, IBinarySerializable, INotifyPropertyChanged
	{
		private CommandId _command;
		public CommandId Command
		{
			get { return _command;}
			// Listeners get "Command", so bindings to the property by name
			// will see this change.
			set{ PropertyChanged.Raise(this, "Command", value, ref _command); } 
		}

		#region Implementation of INotifyPropertyChanged

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		public void Serialize(StreamWrapper stream)
		{
			// CommandId goes through the byte path, so its values must fit in one byte.
			stream.AsByte(() => Command, val => Command = val);
		}

		#endregion
	}

	/// <summary>
	/// Same one-byte layout as AutoSamplerCommand, but the auto-property never raises
	/// PropertyChanged.
	/// </summary>
	public class PanelCommand : IFrame, IBinarySerializable, INotifyPropertyChanged
	{
	    public CommandId Command
	    {
		    get;
		    set;
	    }

	    public void Serialize(StreamWrapper stream)
	    {
		    stream.AsByte(() => Command, val => Command = val);
	    }

	    public event PropertyChangedEventHandler PropertyChanged;
	}
}
