using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M
{
    /// <summary>
    /// Метод автосамплеров семейства ДАЖ-2М: общие параметры, промывки до и после, отбор пробы
    /// (простой или сэндвичем), ввод и воздушный шприц. Видимы только стадии, выбранные общими
    /// параметрами и шприцем; наследники подменяют стадии фабричными методами.
    /// </summary>
    [DataContract]
    public class AS2MethodBase<C> : BaseASMethod<C> where C : AS2Config
    {
        /// <summary>
        /// Each field refers to the instance Init places in Stages. SetupStages and CreateRules
        /// work through these fields, not through Stages.
        /// </summary>
        protected CommonParameters _commonParameters;
        protected TopWashing _topWashingBefore;
        protected SolventWashing _solventWashingBefore;
        protected SampleWashing _sampleWashing;
        protected Sampling _sampling;
        protected SamplingSandwich _samplingSandwich;
        protected SamplingSandwichWithSolvent _samplingSandwichWithSolvent;
        protected SamplingSandwichWithStandart _samplingSandwichWithStandart;
        protected Injection _injection;
        protected InjectionBig _injectionBig;
        protected TopWashing _topWashingAfter;
        protected SolventWashing _solventWashingAfter;
        protected AirWashing _airWashingAfter;
        protected AirWashing _airWashingBefore;
        protected AirSyringeSampling _airSyringeSampling;

        /// <summary>
        /// Derived samplers override these factories to supply their own stage subtypes. The two
        /// top washing stages are created directly, so they cannot be substituted this way.
        /// </summary>
        protected virtual CommonParameters CreateCommonParameters() { return new CommonParameters(); }
        protected virtual SolventWashing CreateSolventWashing() { return new SolventWashing(); }
        protected virtual SampleWashing CreateSampleWashing() { return new SampleWashing(); }
        protected virtual Sampling CreateSampling() { return new Sampling(); }
        protected virtual SamplingSandwich CreateSamplingSandwich() { return new SamplingSandwich(); }
        protected virtual SamplingSandwichWithSolvent CreateSamplingSandwichWithSolvent() { return new SamplingSandwichWithSolvent(); }
        protected virtual SamplingSandwichWithStandart CreateSamplingSandwichWithStandart() { return new SamplingSandwichWithStandart(); }
        protected virtual Injection CreateInjection() { return new Injection(); }
        protected virtual InjectionBig CreateInjectionBig() { return new InjectionBig(); }
        protected virtual AirWashing CreateAirWashing() { return new AirWashing(); }
        protected virtual AirSyringeSampling CreateAirSyringeSampling() { return new AirSyringeSampling(); }

        protected override void Init()
        {
            // Stage order is the command order; the air stages go to positions 1 and 2, right
            // after the common parameters.
            Stages = new ObservableCollection<Stage>();
            // After both inserts the final order is: common parameters, air washing before, air
            // syringe sampling, top washing before, solvent washing before, and so on, ending with
            // air washing after.
            _commonParameters = AddToStages(CreateCommonParameters());
            _topWashingBefore = AddToStages(new TopWashing());
            _solventWashingBefore = AddToStages(CreateSolventWashing());
            _sampleWashing = AddToStages(CreateSampleWashing());
            _sampling = AddToStages(CreateSampling());
            _samplingSandwich = AddToStages(CreateSamplingSandwich());
            _samplingSandwichWithSolvent = AddToStages(CreateSamplingSandwichWithSolvent());
            _samplingSandwichWithStandart = AddToStages(CreateSamplingSandwichWithStandart());
            _injection = AddToStages(CreateInjection());
            _injectionBig = AddToStages(CreateInjectionBig());
            _topWashingAfter = AddToStages(new TopWashing());
            // Both solvent washings come from one factory but are separate instances. The same
            // holds for the two air washings.
            _solventWashingAfter = AddToStages(CreateSolventWashing());
            _airWashingAfter = AddToStages(CreateAirWashing());
            _airWashingBefore = AddToStages(CreateAirWashing(), 1);
            _airSyringeSampling = AddToStages(CreateAirSyringeSampling(), 2);

            // The order is visibility, then rules, then subscription, then CorrectAll, so the
            // correction runs only once every stage has its visibility and rules.
            SetupStages();
            CreateRules();
            Subscribe(this);
            CorrectAll();
        }

        protected virtual void CreateRules()
        {
            // AddRules runs last, so a derived sampler's rules come after all the shared ones.
            ClearRules();
            AddVolumeRules(_solventWashingBefore, _sampleWashing, _solventWashingAfter, _airWashingAfter, _airWashingBefore);
            AddDefaultCommonRules(_commonParameters);
            AddVolumeRules(_sampling, _airSyringeSampling);
            AddSumVolumeRule(_samplingSandwich, "Volume", "VolumeUp", "VolumeDown");
            AddSumVolumeRule(_samplingSandwichWithSolvent, "Volume", "VolumeUp", "VolumeDown", "VolumeMid", "SolventVolume");
            AddSumVolumeRule(_samplingSandwichWithStandart, "Volume", "VolumeUp", "VolumeDown", "VolumeMid", "StandartVolume");

            // Each sampling stage's volume is tied to both injection stages, because SetupStages
            // makes either one the visible one.
            AddSumVolumeSpeedRule(_sampling, "Volume", _sampling, _injection, _injectionBig);
            AddSumVolumeSpeedRule(_samplingSandwich, "SumVolume", _samplingSandwich, _injection, _injectionBig);
            AddSumVolumeSpeedRule(_samplingSandwichWithSolvent, "SumVolume", _samplingSandwichWithSolvent, _injection, _injectionBig);
            AddSumVolumeSpeedRule(_samplingSandwichWithStandart, "SumVolume", _samplingSandwichWithStandart, _injection, _injectionBig);
            AddSumVolumeSpeedRule(_airSyringeSampling, "Volume", _airSyringeSampling, _injection, _injectionBig);

            AddSumVolumeRule(_samplingSandwich, "SumVolume");
            AddSumVolumeRule(_samplingSandwichWithSolvent, "SumVolume");
            AddSumVolumeRule(_samplingSandwichWithStandart, "SumVolume");
            // StandartVial is the only vial number rule among the shared rules.
            AddVialNumberRule(_samplingSandwichWithStandart, "StandartVial");
            AddRules();
        }

        /// <summary>
        /// Правила конкретного автосамплера.
        /// </summary>
        protected virtual void AddRules()
        {
        }

        /// <summary>
        /// Воздушный шприц работает только воздушными стадиями и простым вводом; иначе стадии
        /// выбираются типом промывки и типом отбора пробы.
        /// </summary>
        protected virtual void SetupStages()
        {
            // These are read once at the start. When the syringe is an air syringe, both type
            // settings are ignored.
            var typeWashing = _commonParameters.TypeWashing;
            var samplingType = _commonParameters.SamplingType;
            var isAirSyringe = Config.Syringe.IsAirSyringe;

            // The air stages are shown exactly when the syringe is an air syringe, and hidden in
            // the other branch.
            SetupVisibile(isAirSyringe, _airWashingAfter, _airWashingBefore, _airSyringeSampling);
            if (isAirSyringe)
            {
                SetupVisibile(false, _topWashingBefore, _topWashingAfter, _solventWashingBefore, _solventWashingAfter,
                    _sampleWashing, _sampling, _samplingSandwich, _samplingSandwichWithSolvent, _samplingSandwichWithStandart,
                    _injectionBig);
                // Simple injection is shown here even when the sampling type is BigInjection.
                _injection.IsVisible = true;
                return;
            }
            _topWashingBefore.IsVisible = _topWashingAfter.IsVisible = typeWashing == TypeWashing.Top;
            _solventWashingBefore.IsVisible = _solventWashingAfter.IsVisible = typeWashing == TypeWashing.FromVials;
            // Sample washing follows any washing type except None, so it shows with both top and
            // vial washing.
            _sampleWashing.IsVisible = typeWashing != TypeWashing.None;
            // BigInjection also shows the simple sampling stage; only the injection stage differs.
            _sampling.IsVisible = samplingType == SamplingType.Simple || samplingType == SamplingType.BigInjection;
            _samplingSandwich.IsVisible = samplingType == SamplingType.Sandwich;
            _samplingSandwichWithSolvent.IsVisible = samplingType == SamplingType.SandwichWithSolvent;
            _samplingSandwichWithStandart.IsVisible = samplingType == SamplingType.SandwichWithInternalStandart;
            _injectionBig.IsVisible = samplingType == SamplingType.BigInjection;
            // Exactly one of the two injection stages is ever visible.
            _injection.IsVisible = !_injectionBig.IsVisible;
        }

        protected void SetupVisibile(bool isVisible, params Stage[] stages)
        {
            foreach (var stage in stages)
            {
                stage.IsVisible = isVisible;
            }
        }

        protected override void SubObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handling runs before the visible stages are recomputed.
            base.SubObjectPropertyChanged(sender, e);
            // The choice of washing and sampling type (or of syringe) decides the visible stages.
            if (sender == _commonParameters || sender == Config)
                SetupStages();
        }

        protected override void OnWeakPropertyChanged(object sender, EventArgs e)
        {
            base.OnWeakPropertyChanged(sender, e);
            // The null check skips events that arrive before Init has created the stages.
            if (sender == Config && _commonParameters != null)
                SetupStages();
        }
    }

    /// <summary>
    /// Общие параметры ДАЖ-14: слив во все три сливные виалы.
    /// </summary>
    [DataContract]
    public class AS2M14CommonParameters : CommonParameters
    {
        private bool _use3SlivVial;

        /// <summary>
        /// Serialized by data contract under the member name, so renaming the property changes the
        /// stored name.
        /// </summary>
        [PropertyOrder(100)]
        [DataMember]
        public bool Use3SlivVial
        {
            get { return _use3SlivVial; }
            set { SetProperty(ref _use3SlivVial, value, "Use3SlivVial"); }
        }
    }

    /// <summary>
    /// Метод ДАЖ-14.
    /// </summary>
    [DataContract]
    public class AS2Method : AS2MethodBase<AS2Config>
    {
        /// <summary>
        /// Makes the common parameters of every AS2Method the subtype that carries Use3SlivVial.
        /// </summary>
        protected override CommonParameters CreateCommonParameters()
        {
            return new AS2M14CommonParameters();
        }
    }
}
