/*
 * Defines the AS3D analysis method as an ordered list of stages, with rules that keep their
 * parameters consistent. Init builds all stages once, and SetupStages then decides which are
 * visible from the syringe type, washing type, sampling type and the double-injection flag. Only
 * one of the single, double or big injection stages is shown at a time. Rules added in CreateRules
 * tie double-injection settings and the big-injection final volume to the common parameters.
 */
using System.Collections.ObjectModel;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS3D
{
    public class AS3DMethod : AS3DMethodBase<AS3DConfig>
    {
        /// <summary>
        /// Holds the stage that AS3DCompiler compiles as two consecutive injections.
        /// </summary>
        protected AS3DInjectionDouble _injectionDouble;

        protected override CommonParameters CreateCommonParameters()
        {
            return new AS3DCommonParameters();
        }

        /// <summary>
        /// Offers VialDouble as a wash vial besides the slow and fast vials. WashVials has room for
        /// exactly one selection.
        /// </summary>
        protected override SolventWashing CreateSolventWashing()
        {
            SolventWashing solventWashing = new SolventWashing();
            solventWashing.WashVialsValues = new[]
				 {SpecialVials.None, SpecialVials.VialSlow, SpecialVials.VialFast, SpecialVials.VialDouble};
            solventWashing.WashVials = new SpecialVials[1];
            return solventWashing;
        }

        /// <summary>
        /// Stages are created before SetupStages and CreateRules run, because both read the stage
        /// fields. The air washing and air sampling stages are added with explicit index arguments
        /// of 1 and 2.
        /// </summary>
        protected override void Init()
        {
            Stages = new ObservableCollection<Stage>();

            _commonParameters = AddToStages(CreateCommonParameters());
            _topWashingBefore = AddToStages(new TopWashing());
            _solventWashingBefore = AddToStages(CreateSolventWashing());
            _sampleWashing = AddToStages(new SampleWashing());
            _sampling = AddToStages(new Sampling());
            _samplingSandwich = AddToStages(new SamplingSandwich());
            _samplingSandwichWithSolvent = AddToStages(new SamplingSandwichWithSolvent());
            _samplingSandwichWithStandart = AddToStages(new SamplingSandwichWithStandart());
            _injection = AddToStages(new AS3DInjection());

            _injectionDouble = AddToStages(new AS3DInjectionDouble());
            _injectionBig = AddToStages(new AS3DInjectionBig());

            _topWashingAfter = AddToStages(new TopWashing());
            _solventWashingAfter = AddToStages(CreateSolventWashing());
            _airWashingAfter = AddToStages(new AirWashing());
            _airWashingBefore = AddToStages(new AirWashing(), 1);
            _airSyringeSampling = AddToStages(new AirSyringeSampling(), 2);

            // Visibility is set before the rules are created and CorrectAll runs over the
            // parameters.
            SetupStages();

            CreateRules();

            Subscribe(this);

            CorrectAll();
        }

        protected override void CreateRules()
        {
            base.CreateRules();

            AS3DCommonParameters commonParameters = ((AS3DCommonParameters)_commonParameters);
            // The two lambdas passed for DoubleInjection return false and "sampling type is not
            // BigInjection". This matches SetupStages, which hides the double injection stage when
            // BigInjection is chosen.
            AddAutoCorrectMinMaxRule(commonParameters, "DoubleInjection",
				() => { return false; },
				() => { return commonParameters.SamplingType != SamplingType.BigInjection; }
				, () => Config.IsInvalid);

            AS3DInjection injection = (AS3DInjection)_injection;
			// Makes WashBetweenSamplingVials visible only when DoubleInjection is on; otherwise it
			// is read-only.
			AddDoubleInjectionRules("WashBetweenSamplingVials", _commonParameters);

            // FinalVolume is read-only and computed as CountInjection times the sampling volume,
            // so 3 injections of 2 give 6.
            AddValueRule<double>(_injectionBig, "FinalVolume",
                ParameterInfoStates.ReadOnly, val => _injectionBig.CountInjection * _sampling.Volume,
                () => Config.IsInvalid, true);
        }
        
        protected override void SetupStages()
        {
            TypeWashing typeWashing = _commonParameters.TypeWashing;
            SamplingType samplingType = _commonParameters.SamplingType;

            // With an air syringe, only the air stages and the single injection are shown and
            // every other stage is hidden. Without one, the same four stages are hidden by this
            // call and the branch below decides the rest.
            SetupVisibile(Config.Syringe.IsAirSyringe, _airWashingAfter, _airWashingBefore, _airSyringeSampling, _injection);
            if (Config.Syringe.IsAirSyringe)
            {
                SetupVisibile(false, _topWashingBefore, _topWashingAfter,
                    _solventWashingBefore, _solventWashingAfter,
                    _sampleWashing, _sampling, _samplingSandwich, _samplingSandwichWithSolvent, _samplingSandwichWithStandart,
                    _injectionBig, _injectionDouble);
            }
            else
            {
                _topWashingBefore.IsVisible = _topWashingAfter.IsVisible = typeWashing == TypeWashing.Top;
                _solventWashingBefore.IsVisible = _solventWashingAfter.IsVisible = typeWashing == TypeWashing.FromVials;
                _sampleWashing.IsVisible = typeWashing != TypeWashing.None;
                // Big injection reuses the simple Sampling stage to take its sample.
                _sampling.IsVisible = samplingType == SamplingType.Simple ||
                                      samplingType == SamplingType.BigInjection;
                _samplingSandwich.IsVisible = samplingType == SamplingType.Sandwich;
                _samplingSandwichWithSolvent.IsVisible = samplingType == SamplingType.SandwichWithSolvent;
                _samplingSandwichWithStandart.IsVisible = samplingType == SamplingType.SandwichWithInternalStandart;
                // Exactly one injection stage stays visible. BigInjection shows only
                // _injectionBig; otherwise the DoubleInjection flag chooses between the double and
                // single stages.
                if (samplingType == SamplingType.BigInjection)
                {
                    _injectionBig.IsVisible = true;
                    _injection.IsVisible = _injectionDouble.IsVisible = false;
                }
                else
                {
                    _injectionBig.IsVisible = false;
                    _injectionDouble.IsVisible = ((AS3DCommonParameters) _commonParameters).DoubleInjection;
                    _injection.IsVisible = !_injectionDouble.IsVisible;
                }
            }
        }
    }
}
