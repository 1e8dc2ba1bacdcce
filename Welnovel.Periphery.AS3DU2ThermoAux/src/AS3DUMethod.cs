/*
 * Builds a headspace method as an ordered list of stages. Each stage is kept in a typed property
 * and added to Stages in the order Init creates them. Rules bind stage values to fixed ranges,
 * config limits and volume sums, and SetupStages shows only the stages that fit the chosen washing
 * and sampling types. A non-technical stage change re-runs auto-correction, visibility and
 * checking, while CheckAllAndCorrect also rebuilds the rules.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Welnovel.Periphery.AS3DU;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.SequencePlayer;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS3DU2ThermoAux
{
	public class AS3DUMethod : BaseASMethod<AS3DUConfig>
	{
		public CommonParameters CommonParameters { get; private set; }
		public ShakerParam Shaker { get; private set; }
		public SolventWashing SolventWashingBefore { get; private set; }
		public NeedleThermostating NeedleThermostating { get; private set; }
		public SampleWashing SampleWashing { get; private set; }
		public Sampling Sampling { get; private set; }
		public SamplingSandwich SamplingSandwich { get; private set; }
		public SamplingSandwichWithSolvent SamplingSandwichWithSolvent { get; private set; }
		public SamplingSandwichWithStandart SamplingSandwichWithStandart { get; private set; }
		public Injection Injection { get; private set; }
		public InjectionBig InjectionBig { get; private set; }
		public SolventWashing SolventWashingAfter { get; private set; }

		/// <summary>
		/// Order matters: the stages must exist before the rules name them. The method subscribes
		/// to its own changes only after rules and visibility are set, and then corrects all values
		/// once.
		/// </summary>
		protected override void Init()
		{
			base.Stages = new ObservableCollection<Stage>();
			CommonParameters = AddToStages(CreateCommonParameters());
			Shaker = AddToStages(new ShakerParam());
			SolventWashingBefore = AddToStages(CreateSolventWashing());
			NeedleThermostating = AddToStages(new NeedleThermostating());
			SampleWashing = AddToStages(CreateSampleWashing());
			Sampling = AddToStages(CreateSampling());
			SamplingSandwich = AddToStages(CreateSamplingSandwich());
			SamplingSandwichWithSolvent = AddToStages(CreateSamplingSandwichWithSolvent());
			SamplingSandwichWithStandart = AddToStages(CreateSamplingSandwichWithStandart());
			Injection = AddToStages(CreateInjection());
			InjectionBig = AddToStages(CreateInjectionBig());
			// A second instance from CreateSolventWashing, so the before and after washings keep
			// separate settings.
			SolventWashingAfter = AddToStages(CreateSolventWashing());
			Subscribe(base.Config);
			SetupStages();
			CreateRules();
			Subscribe(this);
			CorrectAll();
		}
		/// <summary>
		/// Clears earlier rules first, so the call from CheckAllAndCorrect rebuilds them instead of
		/// adding duplicates.
		/// </summary>
		protected void CreateRules()
		{
			ClearRules();
			AddSpeedVolumeRules(SolventWashingBefore, SampleWashing, SolventWashingAfter);
			AddDefaultCommonRules(CommonParameters);
			AddThermostatRules(CommonParameters);
			AddShakerRules(Shaker);
			AddVolumeRules(Sampling);
			// Each sandwich kind gets a rule over its listed part volumes. The speed rules below
			// use "Volume" for plain sampling and "SumVolume" for the sandwiches, each tied to
			// both injection stages.
			AddSumVolumeRule(SamplingSandwich, "Volume", "VolumeUp", "VolumeDown");
			AddSumVolumeRule(SamplingSandwichWithSolvent, "Volume", "VolumeUp", "VolumeDown", "VolumeMid", "SolventVolume");
			AddSumVolumeRule(SamplingSandwichWithStandart, "Volume", "VolumeUp", "VolumeDown", "VolumeMid", "StandartVolume");
			AddSumVolumeSpeedRule(Sampling, "Volume", Sampling, Injection, InjectionBig);
			AddSumVolumeSpeedRule(SamplingSandwich, "SumVolume", SamplingSandwich, Injection, InjectionBig);
			AddSumVolumeSpeedRule(SamplingSandwichWithSolvent, "SumVolume", SamplingSandwichWithSolvent, Injection, InjectionBig);
			AddSumVolumeSpeedRule(SamplingSandwichWithStandart, "SumVolume", SamplingSandwichWithStandart, Injection, InjectionBig);
			AddVialNumberRule(SamplingSandwichWithStandart, "StandartVial");
		}
		protected void AddDefaultCommonRules(CommonParameters parameters)
		{
			// Depth limits are given as lambdas over the config rather than fixed numbers.
			AddMinMaxRule(parameters, "EvaporatorDepth", () => base.Config.MinEvaporatorDepth, () => base.Config.MaxEvaporatorDepth, () => base.Config.IsInvalid);
			AddMinMaxRule(parameters, "VialDepth", () => base.Config.MinVialDepth, () => base.Config.MaxVialDepth, () => base.Config.IsInvalid);
		}
		protected void AddThermostatRules(CommonParameters parameters)
		{
			// Fixed ranges: syringe 20 to 150, thermostat 20 to 170.
			AddMinMaxRule(parameters, "SyringeTemp", () => 20.0, () => 150.0, () => base.Config.IsInvalid);
			AddMinMaxRule(parameters, "ThermostatTemp", () => 20.0, () => 170.0, () => base.Config.IsInvalid);
		}
		protected void AddShakerRules(ShakerParam shaker)
		{
			// On and off times 0 to 600 each, frequency 300 to 600.
			AddMinMaxRule(shaker, "ShakerTimeOn", () => 0.0, () => 600.0, () => base.Config.IsInvalid);
			AddMinMaxRule(shaker, "ShakerTimeOff", () => 0.0, () => 600.0, () => base.Config.IsInvalid);
			AddMinMaxRule(shaker, "ShakerFrequency", () => 300.0, () => 600.0, () => base.Config.IsInvalid);
		}
		protected CommonParameters CreateCommonParameters()
		{
			return new CommonParameters();
		}
		protected Injection CreateInjection()
		{
			return new AS3DUInjection();
		}
		protected InjectionBig CreateInjectionBig()
		{
			return new AS3DUInjectionBig();
		}
		protected SolventWashing CreateSolventWashing()
		{
			return new AS3DUSolventWashing
			{
				WashVialsValues = new[]
				{
					SpecialVials.NoVial,
					SpecialVials.Free
				},
				WashVials = new SpecialVials[1]
			};
		}
		protected SamplingSandwich CreateSamplingSandwich()
		{
			return new AS3DUSamplingSandwich();
		}
		protected SamplingSandwichWithSolvent CreateSamplingSandwichWithSolvent()
		{
			// The solvent vial starts as NoVial, one of the two values offered.
			return new AS3DUSamplingSandwichWithSolvent
			{
				SolventVialValues = new[]
				{
					SpecialVials.NoVial,
					SpecialVials.Free
				},
				SolventVial = SpecialVials.NoVial
			};
		}
		protected SamplingSandwichWithStandart CreateSamplingSandwichWithStandart()
		{
			return new AS3DUSamplingSandwichWithStandart();
		}
		protected SampleWashing CreateSampleWashing()
		{
			return new AS3DUSampleWashing();
		}
		protected Sampling CreateSampling()
		{
			return new AS3DUSampling();
		}

		/// <summary>
		/// Visibility is left as it was while the config is invalid; exactly one of Injection and
		/// InjectionBig is shown, and InjectionBig only for BigInjection.
		/// </summary>
		protected void SetupStages()
		{
			if (base.Config.IsInvalid)
			{
				return;
			}
			TypeWashing typeWashing = CommonParameters.TypeWashing;
			SamplingType samplingType = CommonParameters.SamplingType;
			// For example, FromVials shows both solvent washings and the sample washing, and any
			// type other than None shows the sample washing.
			SolventWashingBefore.IsVisible = (SolventWashingAfter.IsVisible = typeWashing == TypeWashing.FromVials);
			SampleWashing.IsVisible = typeWashing != TypeWashing.None;
			// BigInjection reuses the plain Sampling stage; each sandwich kind has a stage of its
			// own.
			Sampling.IsVisible = samplingType == SamplingType.Simple || samplingType == SamplingType.BigInjection;
			SamplingSandwich.IsVisible = samplingType == SamplingType.Sandwich;
			SamplingSandwichWithSolvent.IsVisible = samplingType == SamplingType.SandwichWithSolvent;
			SamplingSandwichWithStandart.IsVisible = samplingType == SamplingType.SandwichWithInternalStandart;
			if (samplingType == SamplingType.BigInjection)
			{
				InjectionBig.IsVisible = true;
				Injection.IsVisible = false;
			}
			else
			{
				InjectionBig.IsVisible = false;
				Injection.IsVisible = true;
			}
		}
		/// <summary>
		/// Changes to technical properties are ignored. Any other change hands auto-correction, the
		/// visibility update and CheckParameters(false) to AsyncExecute instead of running them in
		/// the handler.
		/// </summary>
		protected override void SubObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (Stage.IsTechnicProperty(e.PropertyName))
				return;
			AsyncExecute(delegate
			{
				CheckAutoCorrectParameters();
				SetupStages();
				CheckParameters(false);
			});
		}
		/// <summary>
		/// The new maximum evaporator depth goes to CommonParameters only when the config is valid;
		/// then rules and visibility are rebuilt and CheckParameters(true) runs.
		/// </summary>
		public override void CheckAllAndCorrect()
		{
			if (!base.Config.IsInvalid)
			{
				CommonParameters.ConfigChanged(base.Config.MaxEvaporatorDepth);
			}
			CreateRules();
			SetupStages();
			CheckParameters(true);
		}
	}
}
