/*
 * Describes a sampler method as an ordered set of stages with range rules on their parameters.
 * Init builds the six stages in the order they appear in Stages, then adds rules, subscribes to
 * the config and corrects any values out of range. Stage edits re-run auto-correction and checks
 * in the background, and a Syringe change rebuilds the rules.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Panel.Common;

namespace Welnovel.Periphery.ASHS
{
    public class HSMethod : BaseASMethod<HSConfig>
    {
        protected override void Init()
        {
            // Stages must exist before CreateRules, because the rules are attached to the stage
            // objects; CorrectAll then runs last, once rules exist.
            Stages = new ObservableCollection<Stage>();
            Common = AddToStages(new CommonParam());
            Shaker = AddToStages(new ShakerParam());
            BlowdownBefore = AddToStages(new BlowdownBefore());
            Sampling = AddToStages(new SamplingHS());
            Injection = AddToStages(new InjectionHS());
            BlowdownAfter = AddToStages(new BlowdownAfter());
            CreateRules();
            Subscribe(Config);
            CorrectAll();
        }

        private void CreateRules()
        {
            // Rules are cleared first so that rebuilding them after a Syringe change does not
            // stack duplicates.
            ClearRules();
            AddVolumeRule(Sampling);
            AddVolumeRule(BlowdownBefore);
            AddThermostatRules(Common);
            AddShakerRules(Shaker);
            AddSpeedRules(Sampling, Injection);
        }

        protected void AddSpeedRules(params object[] objs)
        {
            foreach (var obj in objs)
            {
                // The same bounds, 0.1 to 100, apply to both Sampling and Injection speed.
                AddMinMaxRule(obj, "Speed", () => 0.1, () => 100.0, () => Config.IsInvalid);                
            }
        }

        protected void AddThermostatRules(CommonParam parameters)
        {
            // The syringe may be set from 20 to 150, the thermostat from 20 to 170.
            AddMinMaxRule(parameters, "SyringeTemp", () => 20.0, () => 150.0, () => Config.IsInvalid);
            AddMinMaxRule(parameters, "ThermostatTemp", () => 20.0, () => 170.0, () => Config.IsInvalid);
        }

        protected void AddShakerRules(ShakerParam shaker)
        {
            AddMinMaxRule(shaker, "ShakerTimeOn", () => 0.0, () => 600.0, () => Config.IsInvalid);
            AddMinMaxRule(shaker, "ShakerTimeOff", () => 0.0, () => 600.0, () => Config.IsInvalid);
            // Shaker on and off times range from 0 to 600; frequency ranges from 300 to 600.
            AddMinMaxRule(shaker, "ShakerFrequency", () => 300.0, () => 600.0, () => Config.IsInvalid);
        }

        protected void CorrectAll()
        {
            // The true argument asks CheckParameters for the failing entries, and each one is then
            // passed to Correct.
            var info = CheckParameters(true);
            foreach (var paramInfo in info)
            {
                Correct(paramInfo);
            }
        }

        #region Parameters
        

        public CommonParam Common { get; private set; }

        public ShakerParam Shaker { get; private set; }

        public BlowdownBefore BlowdownBefore { get; private set; }

        public SamplingHS Sampling { get; private set; }

        public InjectionHS Injection { get; private set; }

        public BlowdownAfter BlowdownAfter { get; private set; }

        #endregion

        public override double GetSamplingVolume()
        {
            var stages = Stages;
            if (stages == null)
            {
                return double.NaN;
            }
            // Only an active sampling stage counts; an inactive stage or no stages at all gives
            // NaN.
            var sampling = stages.FirstOrDefault(a => a.IsActive && a is SamplingHS) as SamplingHS;
            if (sampling == null)
            {
                return double.NaN;
            }
            return sampling.Volume;
        }

        public int GetSamplingTime(int defaultDeviceTime)
        {
            // Per-vial time is 60 × Volume / Speed plus PistonLatency. For example, Volume 1,
            // Speed 10 and latency 0.5 give 6.5. This uses Sampling even when that stage is
            // inactive.
            double timeVial1 = 60.0 * Sampling.Volume / Sampling.Speed + Sampling.PistonLatency;
            // With SyringeCount 2 the total is 2 × 2 × 6.5 + 6.5 = 32.5, which rounds away from
            // zero to 33, and then defaultDeviceTime is added.
            return (int)Math.Round(Sampling.SyringeCount * 2.0 * timeVial1 + timeVial1, MidpointRounding.AwayFromZero) + defaultDeviceTime;
        }

        protected override void SubObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to technical properties are ignored, so they do not trigger a recheck.
            if (Stage.IsTechnicProperty(e.PropertyName))
            {
                return;
            }
            // Auto-correction runs before checking, so the check sees values that are already
            // corrected.
            AsyncExecute(() =>
            {
                CheckAutoCorrectParameters();
                CheckParameters(false);
            });
        }

        protected override void OnWeakPropertyChanged(object sender, EventArgs e)
        {
            var pcea = e as PropertyChangedEventArgs;
            if (pcea == null) { return; }
            // Only a Syringe change rebuilds the rules, then rechecks all parameters against them.
            if (pcea.PropertyName == "Syringe")
            {
                CreateRules();
                CheckParameters(false);
            }
        }
    }
}
