/*
 * Builds the method's stage list (common parameters, washing, sampling, injection and air-syringe
 * stages), attaches validation and correction rules to them, and decides which stages are visible.
 * Init fixes the order: stages are created and stored in fields, the solvent-washing vial lists
 * are sized to the config, change subscriptions are made, then visibility, rules and a final
 * correction pass run. Rule lambdas read the stage fields and Config when they are evaluated, not
 * when they are built. Every weak property change re-syncs the wash vial lists with
 * Config.CountWashVials.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M18;
using Welnovel.Periphery.AS3D;
using Welnovel.Periphery.AS3DU.Properties;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASService;
using Welnovel.PeripheryPlugin.Common;
using System;
using System.Linq;

namespace Welnovel.Periphery.AS3DU
{
    /// <summary>
    /// Класс метода для AS3
    /// </summary>
    public class AS3DUMethod : AS3DMethodBase<AS3DUConfig>
    {
        /// <summary>
        /// Double-injection stage, built through the overridable CreateInjectionDouble rather than
        /// with new, unlike most other stages.
        /// </summary>
        protected AS3DInjectionDouble _injectionDouble;

        protected override CommonParameters CreateCommonParameters()
        {
            return new AS3DCommonParameters();
        }

        /// <summary>
        /// Starts from a fixed six-value list and lets Array.Resize cut or pad it to
        /// Config.CountWashVials. For example, a count of 3 gives None, LongVial1, LongVial2; 0
        /// gives an empty array; above 6 the extra slots hold the enum's default value; a negative
        /// count makes Array.Resize throw. Each call returns a new array, so callers never share
        /// one.
        /// </summary>
        protected SpecialVials[] CreateWashVials()
        {
            var values = new[]
                             {
                                 SpecialVials.None, SpecialVials.LongVial1, SpecialVials.LongVial2,
                                 SpecialVials.LongVial3, SpecialVials.LongVial4, SpecialVials.LongVial5
                             };
            Array.Resize(ref values, Config.CountWashVials);
            return values;
        }

        /// <summary>
        /// Always gets the full six-value list; UpdateWashVials later trims it to the configured
        /// count. WashVials starts as a single slot holding the enum default.
        /// </summary>
        protected override SolventWashing CreateSolventWashing()
        {
            var solventWashing = new AS3DUSolventWashing();
            solventWashing.WashVialsValues = new[]
                                                 {
                                                     SpecialVials.None, SpecialVials.LongVial1, SpecialVials.LongVial2,
                                                     SpecialVials.LongVial3, SpecialVials.LongVial4, SpecialVials.LongVial5
                                                 };
            solventWashing.WashVials = new SpecialVials[1];

            return solventWashing;
        }

        protected override void Init()
        {
            Stages = new System.Collections.ObjectModel.ObservableCollection<Stage>();
            _commonParameters = AddToStages(CreateCommonParameters());
            _topWashingBefore = AddToStages(new TopWashing());
            _solventWashingBefore = AddToStages(CreateSolventWashing());
            _sampleWashing = AddToStages(new AS3DUSampleWashing());
            _sampling = AddToStages(new AS3DUSampling());
            _samplingSandwich = AddToStages(new AS3DUSamplingSandwich());
            _samplingSandwichWithSolvent = AddToStages(new AS3DUSamplingSandwichWithSolvent());
            _samplingSandwichWithStandart = AddToStages(new AS3DUSamplingSandwichWithStandart());
            _injection = AddToStages(new AS3DUInjection());
            _injectionDouble = AddToStages(CreateInjectionDouble());
            _injectionBig = AddToStages(new AS3DUInjectionBig());
            _topWashingAfter = AddToStages(new TopWashing());
            _solventWashingAfter = AddToStages(CreateSolventWashing());
            _airWashingAfter = AddToStages(CreateAirWashing());
            _airWashingBefore = AddToStages(CreateAirWashing(), 1);
            _airSyringeSampling = AddToStages(CreateAirSyringeSampling(), 2);

            // Has to run after both solvent-washing stages exist, because it reads and replaces
            // their WashVialsValues.
            UpdateWashVials();

            Subscribe(Config);

            // Visibility is set up before the rules are built, and CorrectAll runs last, once the
            // rules and subscriptions are in place.
            SetupStages();
            CreateRules();
            Subscribe(this);

            CorrectAll();
        }


        protected override AirSyringeSampling CreateAirSyringeSampling()
        {
            return new AS3DUAirSyringeSampling();
        }

        protected override AirWashing CreateAirWashing()
        {
            return new AS3DUAirWashing();
        }

        protected virtual AS3DInjectionDouble CreateInjectionDouble()
        {
            return new AS3DUInjectionDouble();
        }

        protected override void CreateRules()
        {
            // Clearing first keeps a repeated call from adding every rule twice.
            ClearRules();
            AddVolumeRules(_solventWashingBefore, _sampleWashing, _solventWashingAfter, _airWashingAfter, _airWashingBefore);
            AddDefaultCommonRules(_commonParameters);
            AddVolumeRules(_sampling, _airSyringeSampling);
            AddSumVolumeRule(_samplingSandwich, "Volume", "VolumeUp", "VolumeDown");
            AddSumVolumeRule(_samplingSandwichWithSolvent, "Volume", "VolumeUp", "VolumeDown", "VolumeMid", "SolventVolume");
            AddSumVolumeRule(_samplingSandwichWithStandart, "Volume", "VolumeUp", "VolumeDown", "VolumeMid", "StandartVolume");

            // Only the plain sampling stage links its Volume to the double-injection stage; the
            // sandwich and air-syringe variants pair only with the single and big injection
            // stages.
            AddSumVolumeSpeedRule(_sampling, "Volume", _sampling, _injection, _injectionBig, _injectionDouble);
            AddSumVolumeSpeedRule(_samplingSandwich, "SumVolume", _samplingSandwich, _injection, _injectionBig);
            AddSumVolumeSpeedRule(_samplingSandwichWithSolvent, "SumVolume", _samplingSandwichWithSolvent, _injection, _injectionBig);
            AddSumVolumeSpeedRule(_samplingSandwichWithStandart, "SumVolume", _samplingSandwichWithStandart, _injection, _injectionBig);
            AddSumVolumeSpeedRule(_airSyringeSampling, "Volume", _airSyringeSampling, _injection, _injectionBig);
            AddSumVolumeSpeedRule(_airSyringeSampling, "Volume", _airSyringeSampling, _injection, _injectionBig);

            AddSumVolumeRule(_samplingSandwich, "SumVolume");
            AddSumVolumeRule(_samplingSandwichWithSolvent, "SumVolume");
            AddSumVolumeRule(_samplingSandwichWithStandart, "SumVolume");
            AddVialNumberRule(_samplingSandwichWithStandart, "StandartVial");
            AddRules();

            // FinalVolume is read-only and derived as CountInjection times the sampling Volume,
            // e.g. 3 injections of 2.0 give 6.0.
            AddValueRule<double>(_injectionBig, "FinalVolume", ParameterInfoStates.ReadOnly,
                       val => _injectionBig.CountInjection * _sampling.Volume,
                       () => Config.IsInvalid, true, null);
        }

        protected override void OnWeakPropertyChanged(object sender, EventArgs e)
        {
            // The base handling runs first, then the wash vial lists are re-synced, so a change to
            // CountWashVials in the config reaches both solvent-washing stages.
            base.OnWeakPropertyChanged(sender, e);
            UpdateWashVials();
        }

        protected void UpdateWashVials()
        {
            // Only the after-stage length is checked; both stages are always replaced together, so
            // their lists stay the same length. Each stage gets its own array.
            if (_solventWashingAfter.WashVialsValues.Length != Config.CountWashVials)
            {
                _solventWashingAfter.WashVialsValues = CreateWashVials();
                _solventWashingBefore.WashVialsValues = CreateWashVials();
            }
        }

        protected override void AddRules()
        {
            AddBaseRules();
            // MoveTime passes through unchanged and is marked Hidden, with its own tooltip
            // resource.
            AddValueRule<double>(_injectionDouble, "MoveTime", ParameterInfoStates.Hidden,
                val => val,
                () => Config.IsInvalid, false,
                () => Resources.AS3DUInjectionDouble_MoveTime_tooltip);
        }

        protected void AddBaseRules()
        {
            // The cast works because CreateCommonParameters returns AS3DCommonParameters; an
            // override that returns another type would throw here and in SetupStages.
            var as3DCommonParameters = (AS3DCommonParameters)_commonParameters;

            AddAutoCorrectMinMaxRule(as3DCommonParameters, "DoubleInjection", () => false,
                                     () => as3DCommonParameters.SamplingType != SamplingType.BigInjection, () => Config.IsInvalid);

            AddEvaporatorRules();
            AddWashVialsRules();
            AddDoubleInjectionRules("WashBetweenSamplingVials", _commonParameters);

            // The 0–60, 0–15 and 0–10 figures only go into the tooltip text; AddValueRules passes
            // each value through unchanged.
            AddValueRules<double>("TimeBefore", string.Format(Welnovel.PeripheryPlugin.Common.Properties.Resources.BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_, 0, 60), 
                                                _injection, _injectionBig, _injectionDouble);

            AddValueRules<double>("TimeAfter", string.Format(Welnovel.PeripheryPlugin.Common.Properties.Resources.BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_, 0, 60),
                                                _injection, _injectionBig, _injectionDouble);

            AddValueRules<int>("Count", string.Format(Welnovel.PeripheryPlugin.Common.Properties.Resources.BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_, 0, 15),
                                                _solventWashingBefore, _solventWashingAfter);

            AddValueRules<int>("Count", string.Format(Welnovel.PeripheryPlugin.Common.Properties.Resources.BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_, 0, 15),
                                                _sampleWashing);

            AddValueRules<int>("Count", string.Format(Welnovel.PeripheryPlugin.Common.Properties.Resources.BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_, 0, 15),
                                                _sampling);

            AddValueRules<double>("Delay", string.Format(Welnovel.PeripheryPlugin.Common.Properties.Resources.BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_, 0, 10),
                                                _sampling, _samplingSandwich, _samplingSandwichWithSolvent, _samplingSandwichWithStandart);

            AddSamplingStrokeVolumeRule(_sampling);

            AddWashingSpeedRules();

            AddSumVolumeSpeedRule(_sampling, "StrokeVolume", _sampling, "SinkSpeed");
        }

        private void AddWashingSpeedRules()
        {
            // The three stages are typed as object because the rules reach their properties by
            // name through Common.GetValue.
            var settings = new object[] { _sampleWashing, _solventWashingBefore, _solventWashingAfter };
            for (int i = 0; i < settings.Length; i++)
            {
                // The local copy gives each lambda its own stage; each one reads that stage's
                // Volume when the rule is evaluated. The (double) unboxing needs Volume to be a
                // double property.
                var obj = settings[i];
                // Both SamplingSpeed and Speed are bounded by the same stage's Volume.
                AddSpeedRule(obj, "SamplingSpeed", () => (double)Common.GetValue(obj, "Volume"));
                AddSpeedRule(obj, "Speed", () => (double)Common.GetValue(obj, "Volume"));
            }
        }

        protected void AddEvaporatorRules()
        {
            // EvaporatorNumber2 is kept between 1 and 3.
            AddMinMaxRule(_injectionDouble, "EvaporatorNumber2", () => 1, () => 3, () => Config.IsInvalid);
        }

        protected void AddSamplingStrokeVolumeRule(object obj)
        {
            // The minimum is 0 when Count is 0; otherwise it is Volume plus 10% of the syringe's
            // maximum, capped at that maximum. With a max of 10, Volume 5 gives a minimum of 6,
            // and Volume 9.5 gives 10.5, capped to 10. The maximum is always the syringe max.
            AddMinMaxRule(obj, "StrokeVolume", () => (int)Common.GetValue(obj, "Count") > 0 ?
                                                    Math.Min((double)Common.GetValue(obj, "Volume") + 0.1 * Config.Syringe.MaxVolume, Config.Syringe.MaxVolume) : 0, () => Config.Syringe.MaxVolume, () => Config.IsInvalid);
        }

        protected void AddWashVialsRules()
        {
            // Both solvent-washing stages restrict WashVials to the configured list. The condition
            // rules below flag each listed property whenever Config.CountWashVials is 0 or less.
            AddWashVialRule(_solventWashingBefore);
            AddWashVialRule(_solventWashingAfter);
            AddConditionRule(_sampleWashing, "Volume");
            AddConditionRule(_topWashingBefore, "WashingTime");
            AddConditionRule(_topWashingAfter, "WashingTime");
            AddConditionRule(_samplingSandwichWithSolvent, "SolventVial");
            AddConditionRule(_solventWashingBefore, "WashVials");
            AddConditionRule(_solventWashingAfter, "WashVials");
        }

        protected void AddWashVialRule(Stage stage)
        {
            // There is no tooltip when no wash vials are configured. Otherwise the tooltip lists
            // the allowed values, e.g. "None, LongVial1" for a count of 2.
            Func<string> tooltip = () => Config.CountWashVials <= 0 ? null : string.Format(Resources.AS3DUMethod_AddWashVialsRules_Значения_должны_быть_одним_из___0__, Utils.ArrayToString(CreateWashVials(), ", "));
            // The allowed list is rebuilt on every evaluation, so it follows the current
            // CountWashVials.
            AddListRule(stage, "WashVials", ()=>CreateWashVials(), () => Config.IsInvalid, tooltip);
        }

        protected void AddConditionRule(Stage stage, string propertyName)
        {
            // The condition is met when Config.CountWashVials is 0 or less.
            AddConditionRule(stage, propertyName, () => Config.CountWashVials <= 0,
                             () => Config.IsInvalid,
                             () => string.Format(Resources.AS3DUMethod_AddConditionRule_Лоток_с_техническими_виалами_отсутсвует));
        }

        protected void AddValueRules<T>(string propertyName, string tooltip, params Stage[] stages)
        {
            foreach (var stage in stages)
            {
                // Adds one read-only identity rule per stage, and all of them share the same fixed
                // tooltip string.
                AddValueRule(stage, propertyName, ParameterInfoStates.ReadOnly, (T val) => val, () => Config.IsInvalid,
                             false,
                             () => tooltip);
            }
        }

        protected override void SetupStages()
        {
            var typeWashing = _commonParameters.TypeWashing;
            var samplingType = _commonParameters.SamplingType;
            // With an air syringe only the air stages and the plain injection stage are shown, and
            // the rest of the method returns early. Washing and sampling types are ignored in this
            // case.
            if (Config.Syringe.IsAirSyringe)
            {
                SetupVisibile(true, _airWashingAfter, _airWashingBefore, _airSyringeSampling, _injection);
                SetupVisibile(false, _topWashingBefore, _topWashingAfter, _solventWashingBefore, _solventWashingAfter,
                          _sampleWashing, _sampling, _samplingSandwich, _samplingSandwichWithSolvent,
                          _samplingSandwichWithStandart, _injectionBig, _injectionDouble);
                return;
            }
            else
                SetupVisibile(false, _airWashingAfter, _airWashingBefore, _airSyringeSampling);

            // Top washing shows the two top-washing stages, FromVials shows the two
            // solvent-washing stages, and any type other than None shows sample washing.
            _topWashingBefore.IsVisible = _topWashingAfter.IsVisible = typeWashing == TypeWashing.Top;
            _solventWashingBefore.IsVisible = _solventWashingAfter.IsVisible = typeWashing == TypeWashing.FromVials;
            _sampleWashing.IsVisible = typeWashing != TypeWashing.None;

            // The plain sampling stage serves both Simple and BigInjection, and each sandwich
            // variant matches exactly one sampling type.
            _sampling.IsVisible = (samplingType == SamplingType.Simple || samplingType == SamplingType.BigInjection);
            _samplingSandwich.IsVisible = samplingType == SamplingType.Sandwich;
            _samplingSandwichWithSolvent.IsVisible = samplingType == SamplingType.SandwichWithSolvent;
            _samplingSandwichWithStandart.IsVisible = samplingType == SamplingType.SandwichWithInternalStandart;

            // BigInjection shows only the big injection stage and returns, so DoubleInjection has
            // no effect on visibility here.
            if (samplingType == SamplingType.BigInjection)
            {
                _injectionBig.IsVisible = true;
                _injection.IsVisible = _injectionDouble.IsVisible = false;
                return;
            }

            _injectionBig.IsVisible = false;
            // Otherwise exactly one of the double and single injection stages is shown, chosen by
            // the DoubleInjection flag.
            _injectionDouble.IsVisible = ((AS3DCommonParameters) _commonParameters).DoubleInjection;
            _injection.IsVisible = !_injectionDouble.IsVisible;
        }
    }
}
