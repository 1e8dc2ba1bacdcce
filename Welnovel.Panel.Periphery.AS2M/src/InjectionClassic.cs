/*
 * Single injection stage with an optional second injection from another vial into another
 * evaporator, used when double injection is on and the device is ASE2MII or ASE2MLVI128.
 */
using System.Linq;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.AS2M
{
	public class InjectionClassic : InjectionBase
	{
		public Parameter<double> TimeDelay2 { get; private set; }
		public Parameter<int> InjectionNumber2 { get; private set; }
		public InjectionClassic()
		{
			Guid = "{6202405C-044C-4CCB-938E-26383047CBD3}";
			TimeDelay2 = CreateParameter(Properties.Resources.InjectionClassic_TimeDelay2, 1.0, 0.1, 71582.0);
			InjectionNumber2 = CreateParameter(Properties.Resources.InjectionClassic_InjectionNumber2, 1, 1, 3);
			// Both evaporator numbers are capped by the configured evaporator count.
			ASStatic.AddConfigBinding("EvaporatorsCount", InjectionNumber, Parameter<int>.MaxProperty);
			ASStatic.AddConfigBinding("EvaporatorsCount", InjectionNumber2, Parameter<int>.MaxProperty);
			ASTypeChanged();
		}

		protected override void SamplingStageChanged(SamplingBase samplingBase)
		{
			if (samplingBase == null)
				return;
			samplingBase.InjectionCount = 1;
		}

		protected sealed override void ASTypeChanged()
		{
			// On 3D devices all evaporator and second-injection fields show;
			// OnDoubleInjectionChanged then toggles only the second-injection pair.
			SetVisible(ASStatic.Config.Is3D, true);
		}

		public void OnDoubleInjectionChanged()
		{
			if (!ASStatic.Config.Is3D)
				return;
			SetVisible(AS2MParameters.DoubleInjection.Value, false);
		}

		private void SetVisible(bool value, bool full)
		{
			if (full)
				InjectionNumber.IsVisible = value;
			InjectionNumber2.IsVisible = value;
			TimeDelay2.IsVisible = value;
		}

		public override void Compile(IASCompiler compiler, int startChannel)
		{
			compiler.SetState(AS3DState.INJECTION_START);
			CompileInjection(compiler, InjectionNumber.Value, startChannel, true);
			var type = ASStatic.Config.ASType;
			if (AS2MParameters.DoubleInjection.Value)
			{
				if (type == ASType.ASE2MII || type == ASType.ASE2MLVI128)
				{
					// Only the first visible and enabled washing stage runs between the
					// injections.
					AS2MStage washingStage = WashingStages.FirstOrDefault(a => a.IsVisible && a.IsEnabled);
					if (washingStage != null)
						washingStage.Compile(compiler, startChannel);
					if (type == ASType.ASE2MII)
						compiler.WaitOnNewState(TimeDelay2.Value);
					// SampleVial is swapped to SampleVial2 so the sampling commands use the second
					// vial, then restored so later stages see the first one again.
					byte sampleVial = ASStatic.SampleVial;
					ASStatic.SampleVial = ASStatic.SampleVial2;
					SamplingStage.TouchVial(compiler);
					// On ASE2MLVI128 the delay is a plain wait scaled by 60; on ASE2MII it goes to
					// WaitOnNewState unscaled.
					if (type == ASType.ASE2MLVI128)
						compiler.WaitTime(TimeDelay2.Value * 60.0);
					SamplingStage.Compile(compiler, startChannel);
					CompileInjection(compiler, InjectionNumber2.Value, startChannel, false);
					ASStatic.SampleVial = sampleVial;
				}
			}
		}
	}
}
