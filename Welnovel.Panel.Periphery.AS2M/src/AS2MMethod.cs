/*
 * Defines one AS2M method: a fixed set of stage objects that all share a single AS2MParameters,
 * grouped into named sampling types, each an ordered list of stages. Selecting a sampling type,
 * through SampligType or SamplingTypeGuid, rebuilds the registered stage list. It also points the
 * injection and washing stages at the first sampling stage of that list. Washing type and double
 * injection changes in the parameters are pushed to the stages, and changes to the sampling
 * stage's Volume are re-raised as VolumeChanged. Save writes the sampling type GUID before the
 * base data, and Load must select that type before the base loader reads the rest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.AS2M.Properties;

namespace Welnovel.Panel.Periphery.AS2M
{
    public class AS2MMethod : ASMethod<AS2MStage>
    {
        private SamplingType _samplingType;

        #region Stage

        public AS2MParameters Parameters { get; private set; }
        public TopWashing TopWashing { get; private set; }
        public SolventWashing SolventWashing { get; private set; }
        public SampleWashing SampleWashing { get; private set; }
        public Sampling Sampling { get; private set; }
        public SamplingSandwich SamplingSandwich { get; private set; }
        public SamplingSandwichWithSolvent SamplingSandwichWithSolvent { get; private set; }
        public SamplingSandwichWithStandart SamplingSandwichWithStandart { get; private set; }
        public InjectionClassic InjectionClassic { get; private set; }
        public InjectionBig InjectionBig { get; private set; }
        /// <summary>
        /// These two are separate instances from SolventWashing and TopWashing and start disabled.
        /// Every sampling type places them after the injection stage, so FillStages adds them to
        /// that injection's WashingStages.
        /// </summary>
        public SolventWashing SolventWashingAfter { get; private set; }
        public TopWashing TopWashingAfter { get; private set; }
        #endregion

        /// <summary>
        /// SendvichWithSolventGuid and InjectionBigGuid identify sampling types; FillStages
        /// compares against InjectionBigGuid. NewMethodString is not a sampling type: AS2Model
        /// treats a vial MethodId equal to it as a request to create a new method.
        /// </summary>
        public const string SendvichWithSolventGuid = "{94DF282A-A75C-450C-8213-344E934EFF8A}";
        public const string InjectionBigGuid = "{39B61092-09D5-4D79-942E-31812ED82A05}";
        public const string NewMethodString = "{E9926CBE-7837-428F-87C1-E758D3DE69A4}";

        [Browsable(false)]
        public List<SamplingType> SamplingTypes { get; private set; } // Типы Дозирования
        [Browsable(false)]
        public SamplingType SampligType
        {
            get { return _samplingType; }
            // A null value is ignored. Otherwise the stages are rebuilt before the change is
            // raised, so handlers of StageChanged and of this property already see the new Stages.
            set
            {
                if (value == null) 
                    return;

                _samplingType = value;
                FillStages();
                OnPropertyChanged("SampligType");
            }
        }

        public string SamplingTypeGuid
        {
            get { return _samplingType.Guid; }
            // An unknown GUID leaves the current type in place without notice, because the false
            // result of SetSamplingType is dropped here.
            set
            {
                if (value == null) 
                    return;

                SetSamplingType(value);
            }
        } // Гуид типа дозирования

        /// <summary>
        /// Forwarded to the shared parameters; when that parameter raises PropertyChanged,
        /// WashingTypePropertyChanged pushes the value to the registered stages.
        /// </summary>
        public TypeWashing TypeWashing
        {
            get { return Parameters.TypeWashing.Value; }
            set { Parameters.TypeWashing.Value = value; }
        } // Тип промывок
        public bool DoubleInjection 
        {
            get { return Parameters.DoubleInjection.Value; }
            set { Parameters.DoubleInjection.Value = value; }
        } // Двойной впрыск

        /// <summary>
        /// Reaches only the stages registered for the current sampling type. Stages of other types
        /// receive the current washing type when FillStages registers them.
        /// </summary>
        private void TypeWashingChanged(TypeWashing typeWashing)
        {
            foreach (AS2MStage stage in Stages)
                stage.SetCurrentTypeWashing(typeWashing);
        } // Установка типа промывок для каждого этапа

        public event Action StageChanged;
        public event Action<object, double> VolumeChanged; // Обьем пробы изменился

        /// <summary>
        /// Subscriptions to the parameters are made before anything else, so the assignments of
        /// TypeWashing and DoubleInjection at the end propagate to the stages. All stage objects
        /// are created before FillOrder and AddSamplingType, which take references to them; the
        /// same instance (for example TopWashing) appears in several sampling types, so its
        /// settings survive a switch between types.
        /// </summary>
        public AS2MMethod()
        {
            Parameters = new AS2MParameters {Method = this};
            Parameters.TypeWashing.PropertyChanged += WashingTypePropertyChanged;
            Parameters.DoubleInjection.PropertyChanged += DoubleInjectionPropertyChanged;
            TopWashing = new TopWashing
                             {
                                 IsEnabled = false,
                                 AS2MParameters = Parameters,
                                 Method = this
                             };
            SolventWashing = new SolventWashing
                                 {
                                     AS2MParameters = Parameters,
                                     Method = this,
                                 };
            SampleWashing = new SampleWashing
                                {
                                    AS2MParameters = Parameters,
                                    IsEnabled = false,
                                    Method = this
                                };
            Sampling = new Sampling
            {
                AS2MParameters = Parameters,
                Method = this
            };
            SamplingSandwich = new SamplingSandwich
                                   {
                                       AS2MParameters = Parameters,
                                       Method = this
                                   };
            SamplingSandwichWithSolvent = new SamplingSandwichWithSolvent
                                              {
                                                  AS2MParameters = Parameters,
                                                  Method = this
                                              };
            SamplingSandwichWithStandart = new SamplingSandwichWithStandart
                                               {
                                                   AS2MParameters = Parameters,
                                                   Method = this
                                               };
            InjectionClassic = new InjectionClassic
                                   {
                                       AS2MParameters = Parameters,
                                       Method = this
                                   };
            InjectionBig = new InjectionBig
                               {
                                   AS2MParameters = Parameters,
                                   Method = this
                               };
            SolventWashingAfter = new SolventWashing
                                      {
                                          IsEnabled = false,
                                          AS2MParameters = Parameters,
                                          Method = this,
                                      };
            TopWashingAfter = new TopWashing
                                  {
                                      IsEnabled = false,
                                      AS2MParameters = Parameters,
                                      Method = this,
                                  };
            // Receives Parameters and all eleven stage objects, including the ones not used by the
            // current sampling type.
            FillOrder(
                Parameters,
                TopWashing,
                SolventWashing,
                SampleWashing,
                Sampling,
                SamplingSandwich,
                SamplingSandwichWithSolvent,
                SamplingSandwichWithStandart,
                InjectionClassic,
                InjectionBig,
                SolventWashingAfter,
                TopWashingAfter);
            // Five sampling types, each seven stages long: three washes, one sampling variant, one
            // injection, then the two after-washes. Simple and InjectionBig share the same
            // Sampling instance and differ only in the injection stage.
            SamplingTypes = new List<SamplingType>();
            AddSamplingType(Resources.AS2MMethod_Simple, 
                "{C658DC77-6CE2-4C14-BA88-269C738390AC}",
                TopWashing,
                SolventWashing,
                SampleWashing,
                Sampling,
                InjectionClassic,
                SolventWashingAfter,
                TopWashingAfter);
            AddSamplingType(Resources.AS2MMethod_Sandvich, 
                "{A4DC1027-3D70-4995-A8EE-FB475FB2DA09}",
                TopWashing,
                SolventWashing,
                SampleWashing,
                SamplingSandwich,
                InjectionClassic,
                SolventWashingAfter,
                TopWashingAfter);
            AddSamplingType(Resources.AS2MMethod_SendvichWithSolvent,
                SendvichWithSolventGuid,
                TopWashing,
                SolventWashing,
                SampleWashing,
                SamplingSandwichWithSolvent,
                InjectionClassic,
                SolventWashingAfter,
                TopWashingAfter);
            AddSamplingType(Resources.AS2MMethod_SendvishWithInternalStandart,
                "{7FC5507D-311C-4756-8B8D-AFAF00EC575D}",
                TopWashing,
                SolventWashing,
                SampleWashing,
                SamplingSandwichWithStandart,
                InjectionClassic,
                SolventWashingAfter,
                TopWashingAfter);
            AddSamplingType(Resources.AS2MMethod_InjectionBig,
                InjectionBigGuid,
                TopWashing,
                SolventWashing,
                SampleWashing,
                Sampling,
                InjectionBig,
                SolventWashingAfter,
                TopWashingAfter);
            
            // Assigning the first type runs FillStages and registers its stages before the washing
            // type and double injection defaults are set.
            SampligType = SamplingTypes.First();
            TypeWashing = TypeWashing.None;
            DoubleInjection = false;
        }

        /// <summary>
        /// Lists the method name, the parameters and then only the stages of the current sampling
        /// type, skipping stages whose text is null or empty.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(Resources.AS2MMethod_ToString__Имя_режима___0_, Name));
            sb.AppendLine(Parameters.ToString());
            foreach (var stage in SampligType.ASStages)
            {
                var s = stage.ToString();
                if (!string.IsNullOrEmpty(s))
                    sb.AppendLine(s);
            }
            return ASStatic.ToString(sb);
        }

        private void DoubleInjectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InjectionClassic.OnDoubleInjectionChanged();
        }
        private void WashingTypePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            TypeWashingChanged(TypeWashing);
        }

        public SamplingBase SamplingStage { get; private set; }
        /// <summary>
        /// Registration order is Parameters first, then the stages in the order of the sampling
        /// type. SamplingStage becomes the first stage that is a SamplingBase, or stays null if
        /// none is.
        /// </summary>
        private void FillStages()
        {
            AllParameters.Clear();
            Stages.Clear();
            RegisterStage(Parameters);
            // Double injection is shown for every sampling type except the one identified by
            // InjectionBigGuid.
            Parameters.DoubleInjectionVisible = SampligType.Guid != InjectionBigGuid;
            SamplingStage = null;
            foreach (AS2MStage stage in _samplingType.ASStages)
            {
                if (SamplingStage == null)
                    SamplingStage = stage as SamplingBase;
                stage.SetCurrentTypeWashing(TypeWashing);
                RegisterStage(stage);
            }

            // Each injection stage collects only the SolventWashing and TopWashing stages that
            // come after it. In Simple, for example, the three washes before the sampling stage
            // are visited while injectionBase is still null. Only SolventWashingAfter and
            // TopWashingAfter reach InjectionClassic.WashingStages.
            InjectionBase injectionBase = null;
            foreach (AS2MStage stage in _samplingType.ASStages)
            {
                var injectionStage = stage as InjectionBase;
                if (injectionStage != null)
                {
                    // Cleared first because the same injection instance is reused by several types
                    // and would otherwise keep washes from the previous selection.
                    injectionStage.WashingStages.Clear();
                    injectionStage.SamplingStage = SamplingStage;
                    injectionBase = injectionStage;
                }

                var solventWashingStage = stage as SolventWashing;
                if (solventWashingStage != null)
                {
                    solventWashingStage.SamplingStage = SamplingStage;
                }

                if (injectionBase != null && (stage is SolventWashing || stage is TopWashing))
                    injectionBase.WashingStages.Add(stage);

                var sampleWashingStage = stage as SampleWashing;
                if (sampleWashingStage != null)
                {
                    sampleWashingStage.SamplingStage = SamplingStage;
                }
            }

            if (SamplingStage != null)
            {
                // Removing before adding keeps a single subscription when the same Sampling
                // instance stays current across types, such as Simple and InjectionBig. A handler
                // left on a previous sampling stage is filtered out in VolumePropertyChanged by
                // the sender check.
                SamplingStage.Volume.PropertyChanged -= VolumePropertyChanged;
                SamplingStage.Volume.PropertyChanged += VolumePropertyChanged;
            }

            if (StageChanged != null)
                StageChanged();
        }
        /// <summary>
        /// Forwards only changes of the Value property of the current sampling stage's Volume, read
        /// back through ASStatic.GetValue and cast to double.
        /// </summary>
        private void VolumePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (SamplingStage == null) return;
            if (e.PropertyName != "Value") return;
            if (SamplingStage.Volume != sender) return;

            if (VolumeChanged != null)
                VolumeChanged(this, (double) ASStatic.GetValue(sender, e.PropertyName));
        }

        /// <summary>
        /// Добавить режим дозирования
        /// </summary>
        private void AddSamplingType(string name, [Localizable(false)]string guid, params AS2MStage[] stages)
        {
            var s = new SamplingType(name, guid);
            foreach (var stage in stages)
            {
                s.ASStages.Add(stage);
            }

            SamplingTypes.Add(s);
        }

        /// <summary>
        /// Изменить режим дозирования
        /// </summary>
        private bool SetSamplingType(string guid)
        {
            var st = SamplingTypes.FirstOrDefault(a => a.Guid == guid);
            if (st == null)
                return false;

            SampligType = st;
            return true;
        }

        /// <summary>
        /// FileMode.Create creates the file or overwrites an existing one; the bool returned by
        /// Save(Stream) is not passed on.
        /// </summary>
        public void Save(string fileName)
        {
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                Save(fs);
            }
        }

        /// <summary>
        /// Stream layout: sampling type GUID string, then the base data. Any exception yields
        /// false, possibly after part of the data has been written.
        /// </summary>
        public override bool Save(Stream stream)
        {
            try
            {
                stream.WriteString(_samplingType.Guid);
                return base.Save(stream);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false when the file does not exist or opening or reading throws.
        /// </summary>
        public bool Load(string fileName)
        {
            try
            {
                if (!File.Exists(fileName)) return false;

                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    return Load(fs);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool Load(Stream stream)
        {
            try
            {
                // The type is selected, which rebuilds the stages, before the base loader reads
                // the rest. An unknown GUID returns false without reading further.
                if (!SetSamplingType(stream.ReadString())) return false;
                return base.Load(stream);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
