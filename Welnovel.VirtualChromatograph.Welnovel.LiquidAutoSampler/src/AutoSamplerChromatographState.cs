/*
 * Wraps a single byte of chromatograph state as a frame. Serialize hands the stream a
 * getter/setter pair for it, and the setter reports changes through PropertyChanged.Raise, so
 * writing the same value again raises no event.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
	public class AutoSamplerChromatographState : IFrame, IBinarySerializable, INotifyPropertyChanged
    {
		private byte _chromState;
		public byte ChromState
		{
			get { return _chromState;} 
			set{ PropertyChanged.Raise(this, "ChromState", value, ref _chromState); }
		}

		#region Implementation of INotifyPropertyChanged

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		public void Serialize(StreamWrapper stream)
		{
			stream.AsByte(() => ChromState, val => ChromState = val);
		}

		#endregion
	}
}
