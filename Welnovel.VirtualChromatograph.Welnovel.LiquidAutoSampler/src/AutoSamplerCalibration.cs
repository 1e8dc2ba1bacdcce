/*
 * Holds three one-byte values (calibration stage, motion direction and step number) and passes
 * them to a StreamWrapper in that fixed order. Every setter goes through PropertyChanged.Raise,
 * including the ones the stream calls back, so listeners are told only when a value actually
 * changes.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
	public class AutoSamplerCalibration : IFrame, IBinarySerializable, INotifyPropertyChanged
	{
		private byte _calibrationStage;
		public byte CalibrationStage
		{
			get { return _calibrationStage;} 
			set { PropertyChanged.Raise(this, "CalibrationStage", value, ref _calibrationStage); }
		}

		private byte _motionDirection;
		public byte MotionDirection
		{
			get { return _motionDirection;} 
			// The change is reported as "MotionDirection", so name-based bindings
			// on MotionDirection see it.
			set { PropertyChanged.Raise(this, "MotionDirection", value, ref _motionDirection); }
		}

		private byte _stepNumber;
		public byte StepNumber
		{
			get { return _stepNumber;} 
			set { PropertyChanged.Raise(this, "StepNumber", value, ref _stepNumber); }
		}

		#region Implementation of INotifyPropertyChanged

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Each call gives the stream a getter and a setter lambda for one byte. The call order is
		/// the order the stream sees, so swapping lines changes the frame layout.
		/// </summary>
		public void Serialize(StreamWrapper stream)
		{
			stream.AsByte(() => CalibrationStage, val => CalibrationStage = val);
			stream.AsByte(() => MotionDirection, val => MotionDirection = val);
			stream.AsByte(() => StepNumber, val => StepNumber = val);
		}

		#endregion
	}

}
