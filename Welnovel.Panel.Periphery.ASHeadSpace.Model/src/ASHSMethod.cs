/*
 * Builds a headspace sampler method from eight stages, fixes their sequence, ties the upper limit
 * and validation of the sampling and pre-sampling blowdown volumes to the chosen syringe volume,
 * and then loads defaults. ToString joins the text of each stage, and GetSamplingTime turns the
 * sampling parameters into a duration. The constructor's order matters: the stages must exist
 * before the bindings and validators reference them, and Default runs last.
 */
using System.Text;
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class ASHSMethod : ASMethod<ASStage>
    {
        public CommonParam CommonParam { get; set; }
        public SyringeParam SyringeParam { get; private set; }
        public BlowdownBefore BlowdownBefore { get; private set; }
        public Sampling Sampling { get; private set; }
        public Injection Injection { get; private set; }
        public BlowdownAfter BlowdownAfter { get; private set; }
        public Temperatures Temperatures { get; private set; }
        public Shaker Shaker { get; private set; }

        [System.ComponentModel.Localizable(false)]
        public ASHSMethod()
        {
            // Each new stage is passed to RegisterStage, and the returned instance is kept in its
            // property.
            CommonParam = RegisterStage(new CommonParam());
            SyringeParam = RegisterStage(new SyringeParam());
            Temperatures = RegisterStage(new Temperatures());
            Shaker = RegisterStage(new Shaker());
            BlowdownBefore = RegisterStage(new BlowdownBefore());
            Sampling = RegisterStage(new Sampling());
            Injection = RegisterStage(new Injection());
            BlowdownAfter = RegisterStage(new BlowdownAfter());

            // FillOrder receives the stages in this explicit sequence, which differs from the
            // order in which they were registered above.
            FillOrder(new ASStage[] { CommonParam, SyringeParam, Temperatures, Shaker, BlowdownBefore, Sampling, Injection, BlowdownAfter });
            // One binding to SyringeVolume.Value is the source for both Max bindings below.
            // Changing the syringe volume from 1.0 to 2.5 therefore moves the Max of both volumes
            // to 2.5.
            var valueBinding = new Binding("Value") { Source = SyringeParam.SyringeVolume };

            BindingOperations.SetBinding(Sampling.Volume, Welnovel.Panel.Periphery.ASCommon.Parameter<double>.MaxProperty, valueBinding);
            BindingOperations.SetBinding(BlowdownBefore.Volume, Welnovel.Panel.Periphery.ASCommon.Parameter<double>.MaxProperty, valueBinding);
            // The validators are installed after the bindings and before Default, so they are
            // already in place when Default assigns the default volumes.
            MakeDiscreteValue(BlowdownBefore.Volume);
            MakeDiscreteValue(Sampling.Volume);			
            // Default is called only after all stages, bindings and validators exist.
            Default();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            // Stages comes from the base class. A stage whose text is null or empty adds no line,
            // so it leaves no blank line in the result.
            foreach (var stage in Stages)
            {
                var str = stage.ToString();
                if (!string.IsNullOrEmpty((str)))
                    sb.AppendLine(str);
            }
            return ASStatic.ToString(sb);
        }

        /// <summary>
        /// Установить параметры по умолчанию
        /// </summary>
        public void Default()
        {
            CommonParam.UseDeferredPrepare.Value = true;

            // The syringe volume is set before the sampling and blowdown volumes, because their
            // Max binding and their discrete validation both read it.
            SyringeParam.SyringeVolume.Value = 1.0;

            Temperatures.SyringeTemp.Value = 80;
            Temperatures.ThermostatTemp.Value = 80;

            // These values replace the ones from the stage constructors. For example, the shaker
            // is created disabled with 2.0, 2.0 and 300, and is enabled here with 20, 5 and 550.
            Shaker.IsEnabled = true;
            Shaker.TimeOn.Value = 20.0;
            Shaker.TimeOff.Value = 5.0;
            Shaker.Frequency.Value = 550.0;

            BlowdownBefore.IsEnabled = true;
            BlowdownBefore.Duration.Value = 1;
            BlowdownBefore.Volume.Value = 0.0;

            Sampling.Volume.Value = 0.8;
            Sampling.Speed.Value = 20.0;
            Sampling.SyringeCount.Value = 0;
            Sampling.PistonLatency.Value = 30.0;

            Sampling.VialDepth.Value = 24;

            Injection.WarmTimeBefore.Value = 0;
            Injection.WarmTimeAfter.Value = 15; //2.0  --  увеличено т.к. ошибка v01.61 
            Injection.Speed.Value = 20;
            Injection.EvaporatorDepth.Value = 26;

            // BlowdownAfter is created disabled, so this enables it for every method that runs
            // Default.
            BlowdownAfter.IsEnabled = true;
            BlowdownAfter.Duration.Value = 5;
        }
        private void MakeDiscreteValue(Welnovel.Panel.Periphery.ASCommon.Parameter<double> value)
        {
            // The lambda reads SyringeParam.SyringeVolume.Value on each call instead of capturing
            // it once. A later change of syringe volume therefore affects the next validation.
            value.Validate = ((a) =>
            {
                return ModelCommon.Discrete(a, SyringeParam.SyringeVolume.Value);
            });
        }
        /// <summary>
        /// Получить время отбора пробы в минутах
        /// </summary>
        public int GetSamplingTime()
        {
            double res = 0;
            Sampling sampling = this.Sampling;
            // Volume divided by Speed, plus two piston latencies divided by 60. With the defaults:
            // 0.8/20 + 2*30/60 = 0.04 + 1.0 = 1.04.
            double aspirationTime = this.Sampling.Volume.Value / this.Sampling.Speed.Value + 2 * sampling.PistonLatency.Value / 60; // 2*30c
            // Each syringe counted in SyringeCount adds two aspiration times on top of one base
            // aspiration. SyringeCount 0 gives 1.04, and SyringeCount 2 gives 2*2.08 + 1.04 = 5.2,
            // before the Minutes2ASTime conversion and the added ASDefaultDeviceTime. res stays 0
            // and adds nothing.
            return ModelCommon.Minutes2ASTime(res + this.Sampling.SyringeCount.Value * (2 * aspirationTime) + aspirationTime) + ModelCommon.ASDefaultDeviceTime;
        }
    }
}
