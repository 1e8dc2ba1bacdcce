/*
 * Injection stage that repeats sampling and injection CountInjection times, with Delay between
 * repeats, and passes that count to its sampling stage.
 */
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.AS2M
{
	public class InjectionBig : InjectionBase
	{
		public Parameter<int> CountInjection { get; private set; }
		public Parameter<double> Delay { get; private set; }
		public InjectionBig()
		{
			Guid = "{757F84EE-45C7-4DD1-B62D-A58BDE16D551}";
			CountInjection = CreateParameter(Properties.Resources.InjectionBig_CountInjection, 10, 1, 99);
			Delay = CreateParameter(Properties.Resources.InjectionBig_InjectionBig_Задержка_ввода__с, 10.0, 0.0, 60.0);
			// Repeated injections cap both waits at 60 instead of the base 600.
			TimeBefore.Max = 60.0;
			TimeAfter.Max = 60.0;
			CountInjection.PropertyChanged += delegate { SamplingStageChanged(SamplingStage); };
			ASTypeChanged();
		}

		protected override void SamplingStageChanged(SamplingBase samplingBase)
		{
			if (samplingBase == null)
				return;
			samplingBase.InjectionCount = CountInjection.Value;
		}

		protected sealed override void ASTypeChanged()
		{
			SetVisible(ASStatic.Config.Is3D);
		}

		private void SetVisible(bool value)
		{
			InjectionNumber.IsVisible = value;
		}
		public override void Compile(IASCompiler compiler, int startChannel)
		{
			compiler.SetState(AS3DState.INJECTION_START);
			CompileInjection(compiler, InjectionNumber.Value, startChannel, true);
			// Only the first injection sends the GC start. Example: CountInjection 4 gives
			// countLoops 3, emitted as Loop(3) on ASE2MLVI128, otherwise as one copy of the body
			// followed by Cycle(2, position); with CountInjection 2, no Cycle is emitted.
			int countLoops = CountInjection.Value - 1;
			if (countLoops > 0)
			{
				long position = 0;
				if (ASStatic.Config.ASType == ASType.ASE2MLVI128)
					compiler.Loop(countLoops);
				else
					position = compiler.GetCurrentPosition();
				compiler.WaitTime(Delay.Value);
				((ASStage)SamplingStage).Compile(compiler, startChannel);
				CompileInjection(compiler, InjectionNumber.Value, startChannel, false);
				if (ASStatic.Config.ASType == ASType.ASE2MLVI128)
					compiler.EndLoop();
				else
				{
					if (countLoops > 1)
						compiler.Cycle((byte)(countLoops - 1), position);
				}
			}
		}
	}
}
