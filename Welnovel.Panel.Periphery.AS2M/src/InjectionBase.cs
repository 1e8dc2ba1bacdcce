/*
 * Shared base for injection stages: it holds timing, speed and evaporator number parameters, links
 * to a sampling stage and to washing stages, and emits the common injection command sequence.
 * Speed is re-corrected against the sampling stage's summed volume whenever the speed, that
 * volume, the syringe volume or the injection count changes.
 */
using System.Collections.Generic;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.AS2M
{
	public abstract class InjectionBase : AS2MStage
	{
		private SamplingBase _samplingStage;
		public SamplingBase SamplingStage
		{
			get
			{
				return _samplingStage;
			}
			set
			{
				// The new stage is watched for SumVolume changes, and subclasses are then told so
				// they can push their injection count into it.
				_samplingStage = value;
				if (_samplingStage != null)
				{
					_samplingStage.PropertyChanged -= ImportantPropertyChanged;
					_samplingStage.PropertyChanged += ImportantPropertyChanged;
				}
				CheckForSpeed();
				SamplingStageChanged(_samplingStage);
			}
		}
		public List<AS2MStage> WashingStages { get; set; }

		protected virtual void SamplingStageChanged(SamplingBase samplingBase)
		{
		}

		public Parameter<int> InjectionNumber { get; private set; }
		public Parameter<double> TimeBefore { get; private set; }
		public Parameter<double> TimeAfter { get; private set; }
		public Parameter<int> Speed { get; private set; }
		protected InjectionBase()
		{
			Init(Properties.Resources.InjectionBase_Name, true);
			WashingStages = new List<AS2MStage>();
			// Ranges: evaporator 1 to 3, waits 0 to 600, speed 1 to 10.
			InjectionNumber = CreateParameter(Properties.Resources.InjectionBase_InjectionNumber, 1, 1, 3);
			TimeBefore = CreateParameter(Properties.Resources.InjectionBase_TimeBefore, 0.0, 0.0, 600.0);
			TimeAfter = CreateParameter(Properties.Resources.InjectionBase_TimeAfter, 0.0, 0.0, 600.0);
			Speed = CreateParameter(Properties.Resources.InjectionBase_Speed, 1, 1, 10);
			Speed.PropertyChanged -= ImportantPropertyChanged;
			Speed.PropertyChanged += ImportantPropertyChanged;
		}

		private void ImportantPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Value" || e.PropertyName == "SumVolume")
				CheckForSpeed();
		}

		protected override void SyringeMaxVolumeChanged()
		{
			CheckForSpeed();
		}

		protected override void InjectionCountChanged()
		{
			CheckForSpeed();
		}

		public void CheckForSpeed()
		{
			// Without a sampling stage there is no volume to check the speed against.
			if (_samplingStage == null || Method.IsLoading)
				return;
			ASStatic.CorrectSpeedValue(Speed, SamplingStage.SumVolume);
		}

		protected void CompileInjection(IASCompiler compiler, int evaporatorNumber, int startChannel, bool sendStart)
		{
			// Order matters: the carriage is lowered only after positioning over the evaporator,
			// the piston is pressed between the two waits, and the carriage returns up by sensors.
			// When sendStart is true, GC start is sent just before lowering.
			compiler.MoveToEvaporator((byte)evaporatorNumber);
			if (sendStart)
				compiler.StartGC(startChannel);
			compiler.MoveCarretByEvaporatorDepth(AS2MParameters.EvaporatorDepth.Value, AS2MParameters.EvaporatorDepth.MaxThreadSafe, ASStatic.MaxCarretSpeed);
			compiler.WaitTime(TimeBefore.Value);
			compiler.MovePistonToDown((byte)Speed.Value);
			compiler.WaitTime(TimeAfter.Value);
			compiler.MoveCarretBySensorsToUp(ASStatic.MaxCarretSpeed);
		}
	}
}
