/*
 * Provides an abstract base for device methods that own a typed config and attach validation rules
 * to their stages. Setting Config moves a weak property-changed subscription from the old config
 * to the new one, then calls Init so the derived class can rebuild against it. The rule helpers
 * read Config.Syringe when they are called, so Config must be set before any of them runs. Most
 * bounds close over the config and syringe taken at that moment, while some read Config again each
 * time they are evaluated. Actions can also be queued on a lazily created AsyncRuner, and
 * GetSamplingVolume reads the volume of the first active sampling stage.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Periphery.ASCommon.Properties;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASCommon
{
    /// <summary>
    /// Базовый класс для методов АПП.
    /// </summary>
    public abstract class BaseASMethod<T> : BasePeripheryMethod, IWeakEventListener where T:BaseASConfig
    {
        #region Constructor

        protected BaseASMethod()
        {
            // Registers the washing-vial array and the two enum types with the base through
            // AddArrayType before any derived setup runs.
            AddArrayType(typeof(SpecialVials[]));
            AddArrayType(typeof(SamplingType));
            AddArrayType(typeof(TypeWashing));
        }

        #endregion

        #region Asynchronous execution

        /// <summary>
        /// The runner is created on the first AsyncExecute call, with Execute as its callback.
        /// </summary>
        private AsyncRuner _runer;
        public void AsyncExecute(Action action)
        {
            if (_runer == null)
            {
				_runer = new AsyncRuner(Execute, false, 100);
            }
            // The action is handed to the runner as an object and comes back through Execute.
            _runer.AsyncExecute(action);
        }

        private void Execute(object value)
        {
            var action = (Action)value;
            // A null action is skipped without error.
            if (action != null)
                action();
        }

        #endregion

        #region Config

        /// <summary>
        /// Called from the Config setter after the new config is subscribed, so overrides see the
        /// new value.
        /// </summary>
        protected abstract void Init();

        private T _config;
        public T Config
        {
            get { return _config; }
            set
            {
                // Assigning the same reference returns early, with no resubscription, no Init and
                // no change notification.
                if(_config == value)
                    return;
                // Subscribe ignores null, so the first assignment, when _config is still null,
                // passes through safely.
                Subscribe(_config, false);
                _config = value;
                // A null config gets no subscription, but Init still runs and the change is still
                // raised.
                Subscribe(_config, true);
                Init();
                OnPropertyChanged("Config");
            }
        }

        #endregion

        #region Properties and rules

        /// <summary>
        /// These property names are looked up on stage objects through Common.GetValue, so every
        /// stage passed to the rule helpers must expose them.
        /// </summary>
        public const string VolumeStr = "Volume";
        public const string FillVolumeStr = "FillVolume";
        public const string SumVolumeStr = "SumVolume";
        public const string SpeedStr = "Speed";

        protected void AddSpeedRule(object obj, string propertyName,
            Func<double> volume)
        {
            var config = Config;
            // Reading Config.Syringe throws if Config is null. The syringe and config captured
            // here stay in the lambdas even if Config is replaced later.
            var syringe = Config.Syringe;
            // Bounds are the syringe's MinSpeed and MaxSpeed, the config's IsInvalid is passed as
            // the extra condition, and the message is formatted with both bounds each time it is
            // shown.
            AddMinMaxRule(obj, propertyName,
                          () => syringe.MinSpeed,
                          () => syringe.MaxSpeed,
                          () => config.IsInvalid,
                          () =>
                          string.Format(
                              PeripheryPlugin.Common.Properties.Resources.
                                  BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_,
                              syringe.MinSpeed, syringe.MaxSpeed));
        }

        protected void AddTypeWashingRule(object obj, string propertyName, Func<TypeWashing> typeWashing)
        {
            var syringe = Config.Syringe;
            var config = Config;
            // Auto-corrects the value into a range that always starts at None. The top end is None
            // for an air syringe, Top when up washing is enabled, and otherwise FromVials.
            AddAutoCorrectMinMaxRule(obj, propertyName,
                                     () => TypeWashing.None,
                                     () => syringe.IsAirSyringe
                                               ? TypeWashing.None
                                               : syringe.IsUpWashingEnabled
                                                     ? TypeWashing.Top
                                                     : TypeWashing.FromVials,
                                     () => config.IsInvalid);
        }

        protected void AddSamplingTypeRule(object obj, string propertyName,
            Func<SamplingType> samplingType)
        {
            var syringe = Config.Syringe;
            var config = Config;
            // The range is Simple to BigInjection, collapsed to Simple alone for an air syringe.
            AddAutoCorrectMinMaxRule(obj, propertyName,
                                     () => SamplingType.Simple,
                                     () => syringe.IsAirSyringe ? SamplingType.Simple : SamplingType.BigInjection,
                                     () => config.IsInvalid);
        }

        protected void AddSpeedRule(object obj)
        {
            AddSpeedRule(obj, SpeedStr,
                         () =>
                         {
                             var fillVolume = Common.GetValue(obj, FillVolumeStr);
                             var volume = (double) Common.GetValue(obj, VolumeStr);
                             // FillVolume is optional. For example, with Volume 5 and FillVolume 8
                             // this yields 8, and with no FillVolume it yields the Volume of 5.
                             // Volume itself must be a double.
                             return fillVolume != null
                                        ? Math.Max(volume, (double) fillVolume)
                                        : volume;
                         });
        }

        protected void AddVolumeRule(object obj, string propertyName)
        {
            var syringe = Config.Syringe;
            var config = Config;
            // The lower bound is 0. The upper bound reads Config.Syringe.MaxVolume on each
            // evaluation, so it follows a replaced config, while IsInvalid uses the config
            // captured here.
            AddMinMaxRule(obj, propertyName,
                          () => 0d,
                          () => Config.Syringe.MaxVolume,
                          () => config.IsInvalid);
        }

        protected void AddVolumeRule(object obj)
        {
            AddVolumeRule(obj, VolumeStr);
        }

        protected void AddSumVolumeRule(object obj, params string[] propertyNames)
        {
            var config = Config;
            // The same overflow rule goes on every listed property, so a SumVolume above the limit
            // shows on each field that adds to it.
            foreach (var propertyName in propertyNames)
            {
                // The checked value is the object's SumVolume rather than the property itself. For
                // example, with SumVolume 120 and MaxVolume 100, every listed property reports the
                // Overflow message.
                AddMinMaxRuleEx(obj, propertyName,
                                () => (double) Common.GetValue(obj, SumVolumeStr),
                                () => 0d,
                                () => Config.Syringe.MaxVolume,
                                () => config.IsInvalid,
                                () => Resources.BaseASMethod_AddSumVolumeRule_Overflow);
            }
        }

        protected void AddSumVolumeSpeedRule(Stage source,
            string sourceSumVolumePropertyName, params Stage[] dests)
        {
            // Each destination's Speed property gets its own rule against the same source stage.
            foreach (var dest in dests)
            {
                AddSumVolumeSpeedRule(source, sourceSumVolumePropertyName, dest, SpeedStr);
            }
        }

        protected void AddSumVolumeSpeedRule(Stage source, string sourceSumVolumePropertyName, Stage dest,
            string destSpeedPropertyName)
        {
            var syringe = Config.Syringe;
            var config = Config;
            // When either stage is inactive, the lower bound drops to int.MinValue. The upper
            // bound rises to int.MaxValue only for a non-air syringe. For example, with an
            // inactive source and an air syringe, the range is int.MinValue to MaxSpeed.
            AddMinMaxRule(dest, destSpeedPropertyName,
                          () =>
                          source.IsActive && dest.IsActive
                              ? syringe.MinSpeed
                              : int.MinValue,
                          () =>
                          !syringe.IsAirSyringe
                              ? source.IsActive && dest.IsActive
                                    ? syringe.MaxSpeed
                                    : int.MaxValue
                              : syringe.MaxSpeed,
                          () => config.IsInvalid,
                          () =>
                          string.Format(
                              PeripheryPlugin.Common.Properties.Resources.
                                  BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_,
                              syringe.MinSpeed, syringe.MaxSpeed));
        }

        protected void AddVialNumberRule(object obj, string propertyName)
        {
            var config = Config;
            // Both bounds and the message read Config at evaluation time, so they follow config
            // replacement.
            AddMinMaxRule(obj, propertyName,
                          () => Config.MinVialNumber,
                          () => Config.MaxVialNumber,
                          () => config.IsInvalid,
                          () =>
                          string.Format(
                              PeripheryPlugin.Common.Properties.Resources.
                                  BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_,
                              Config.MinVialNumber, Config.MaxVialNumber));
        }

        protected void AddSpeedVolumeRules(params object[] objects)
        {
            foreach (var obj in objects)
            {
                // Speed rules are added before volume rules for each object, in the order given.
                AddSpeedRule(obj);
                AddVolumeRule(obj);
            }
        }

        protected void AddVolumeRules(params object[] objects)
        {
            foreach (var obj in objects)
            {
                AddVolumeRule(obj);
            }
        }

        /// <summary>
        /// Bounds EvaporatorDepth and VialDepth by the config's min and max, adds warning rules for
        /// values sitting exactly at those limits, and auto-corrects TypeWashing and SamplingType.
        /// Every lambda here reads Config live.
        /// </summary>
        protected void AddDefaultCommonRules(CommonParameters parameters)
        {
            AddMinMaxRule(parameters, "EvaporatorDepth",
                          () => Config.MinEvaporatorDepth,
                          () => Config.MaxEvaporatorDepth,
                          () => Config.IsInvalid);
            AddTypeWashingRule(parameters, "TypeWashing", () => parameters.TypeWashing);
            AddSamplingTypeRule(parameters, "SamplingType", () => parameters.SamplingType);

            // Marks the parameter with the Maximum state when Utils.IsSame finds the value equal
            // to the configured maximum. The next rule does the same for the minimum.
            AddLimitRule<double>(parameters, "EvaporatorDepth",
                         ParameterInfoStates.Maximum, value => Utils.IsSame(value, Config.MaxEvaporatorDepth),
                         () => Config.IsInvalid,
                         () =>
                         Resources.BaseASMethod_AddDefaultLimitRules_ВНИМАНИЕ____Это_максимальное_значение_глубины);

            AddLimitRule<double>(parameters, "EvaporatorDepth",
                         ParameterInfoStates.Minimum, value => Utils.IsSame(value, Config.MinEvaporatorDepth),
                         () => Config.IsInvalid,
                         () =>
                         Resources.BaseASMethod_AddDefaultLimitRules_Минимальное__безопасное__значение_глубины);

            AddMinMaxRule(parameters, "VialDepth",
                          () => Config.MinVialDepth,
                          () => Config.MaxVialDepth,
                          () => Config.IsInvalid);
            AddLimitRule<double>(parameters, "VialDepth",
                         ParameterInfoStates.Maximum, value => Utils.IsSame(value, Config.MaxVialDepth),
                         () => Config.IsInvalid,
                         () =>
                         Resources.BaseASMethod_AddDefaultLimitRules_ВНИМАНИЕ____Это_максимальное_значение_глубины);
            AddLimitRule<double>(parameters, "VialDepth",
                         ParameterInfoStates.Minimum, value => Utils.IsSame(value, Config.MinVialDepth),
                         () => Config.IsInvalid,
                         () =>
                         Resources.BaseASMethod_AddDefaultLimitRules_Минимальное__безопасное__значение_глубины);
        }

        #endregion

        #region Get values

        public virtual double GetSamplingVolume()
        {
            var stages = Stages;
            // NaN signals that no sampling volume is available, rather than throwing.
            if (stages == null)
                return double.NaN;

            // Only the first active SamplingBase counts. Inactive sampling stages are ignored even
            // if they come earlier in the list.
            var samplingBase = stages.FirstOrDefault(a => a.IsActive && a is SamplingBase) as SamplingBase;

            if (samplingBase == null)
                return double.NaN;

            return samplingBase.Volume;
        }

        #endregion

        #region IWeakEventListener

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only property-changed events are forwarded, but true is returned for any manager, so
            // every delivered event counts as handled.
            if (managerType == typeof (PropertyChangedEventManager))
                OnWeakPropertyChanged(sender, e);

            return true;
        }

        public void Subscribe(INotifyPropertyChanged sender, bool subscribe)
        {
            if (sender == null)
                return;
            // The listener is always removed first, so repeated calls never register twice. An
            // empty property name stands for changes to any property.
            PropertyChangedEventManager.RemoveListener(sender, this, string.Empty);
            if (subscribe)
                PropertyChangedEventManager.AddListener(sender, this, string.Empty);
        }

        /// <summary>
        /// Derived methods override this to react to changes on the current config. By default it
        /// does nothing.
        /// </summary>
        protected virtual void OnWeakPropertyChanged(object sender, EventArgs e)
        {
            
        }

        #endregion
    }
}
