/*
 * Defines the stages that draw sample into the syringe. They share SamplingBase, which keeps a
 * list of volume parameters and watches each one's Value. On any change, and on a change of
 * syringe size or injection count, it divides their sum by InjectionCount and publishes the result
 * as SumVolume. If that result exceeds SyringeMaxVolume, every registered parameter is flagged as
 * in error, and ASStatic.CorrectSpeedValue then adjusts Speed against the new sum. Sampling draws
 * from the sample vial, with optional repeated draw-and-expel passes before the final draw. The
 * sandwich stages draw layered volumes through SampleSandwich, whose piston targets accumulate
 * across layers and across calls.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.AS2M.Properties;

namespace Welnovel.Panel.Periphery.AS2M
{
    public abstract class SamplingBase : AS2MSamplingStage
    {
        private readonly List<Parameter<double>> _volumeControlParameters = new List<Parameter<double>>();

        protected SamplingBase()
        {
            Init(Resources.SamplingBase_Name, true);
            Speed = CreateParameter(Resources.SamplingBase_Speed, 1, 1, 10);
            // Removing the handler before adding it keeps exactly one subscription.
            Speed.PropertyChanged -= SpeedPropertyChanged;
            Speed.PropertyChanged += SpeedPropertyChanged;
            Delay = CreateParameter(Resources.SamplingBase_Delay, 0.0, 0.0, 600.0);
            Volume = CreateParameter<double>(Resources.SampleWashing_Volume, 1.0);
            AddToVolumeControl(Volume);
        }

        public Parameter<int> Speed { get; private set; }
        public Parameter<double> Delay { get; private set; }
        public Parameter<double> Volume { get; private set; }
        private double _sumVolume;
        public double SumVolume { 
            get { return _sumVolume; }
            private set
            {
                _sumVolume = value;
                OnPropertyChanged("SumVolume");
            }
        }

        /// <summary>
        /// Registered volumes are floored at 0 and join the sum check. Removing the handler before
        /// adding it avoids a double subscription if a parameter is registered twice, although the
        /// list would then count its value twice.
        /// </summary>
        protected void AddToVolumeControl(Parameter<double> val)
        {
            val.Min = 0;
            val.PropertyChanged -= ValPropertyChanged;
            val.PropertyChanged += ValPropertyChanged;
            _volumeControlParameters.Add(val);
        }

        private void SpeedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckForSpeed();
        }

        private void CheckForSpeed()
        {
            ASStatic.CorrectSpeedValue(Speed, SumVolume);
        }

        protected override void SyringeMaxVolumeChanged()
        {
            CheckForSumVolume();
        }

        protected override void InjectionCountChanged()
        {
            CheckForSumVolume();
        }
        
        /// <summary>
        /// Only Value changes affect the sum; other property changes, such as the InErrorState
        /// writes made by SetErrorState, are ignored.
        /// </summary>
        private void ValPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
                CheckForSumVolume();
        }

        protected void CheckForSumVolume()
        {
            // Example: Volume 2, VolumeUp 1 and VolumeDown 1 with InjectionCount 2 give (2+1+1)/2
            // = 2. That is an error only if SyringeMaxVolume is below 2.
            var sumVolume = _volumeControlParameters.Sum(volumeControlParameter => volumeControlParameter.Value) / InjectionCount;
            SetErrorState(sumVolume > SyringeMaxVolume);
            // SumVolume must be assigned before CheckForSpeed, because the speed correction reads
            // it.
            SumVolume = sumVolume;
            CheckForSpeed();
        }

        private void SetErrorState(bool value)
        {
            foreach (var volumeControlParameter in _volumeControlParameters)
            {
                volumeControlParameter.InErrorState = value;
            }
        }
    }

    /// <summary>
    /// Этап забора
    /// </summary>
    public class Sampling : SamplingBase
    {
        public Parameter<int> Count { get; private set; }

        public Sampling()
        {
            Guid = "{3F0F8139-69B2-4F30-B742-D1DCC3AB2C7B}";

            Count = CreateParameter(Resources.Sampling_Count, 0, 0, 100);
            SetIndex(Count, 1);
            CheckForSumVolume();
        }

        /// <summary>
        /// For Agilient and ChinaSpec units with an air syringe, the carriage is not lowered here.
        /// It is lowered later, after the pre-draw passes.
        /// </summary>
        public override void Compile(IASCompiler compiler, int startChannel)
        {
            compiler.SetState(AS3DState.Sampling);
            compiler.MoveCassete(ASStatic.SampleVial);

            if (ASStatic.Config.ASType == ASType.AS2MAgilient || ASStatic.Config.ASType == ASType.AS2MChinaSpec)
            {
                if(!ASStatic.Config.Syringe.IsAirSyringe)
                    compiler.MoveCarretByDepth(AS2MParameters.VialDepth.Value, ASStatic.MaxCarretSpeed);
            }
            else
            {
                compiler.MoveCarretByDepth(AS2MParameters.VialDepth.Value, ASStatic.MaxCarretSpeed);
            }

            //циклы забора
            if (Count.Value > 0)
            {
                if (ASStatic.Config.ASType == ASType.AS2MChinaSpec) compiler.Loop(Count.Value);
                else compiler.StorePosition();
                compiler.MovePiston(ASStatic.GetSampleWashingVolume(Volume.Value), (byte)Speed.Value);
                compiler.WaitTime(Delay.Value);

                // Above the safe fraction of the syringe, the piston returns at the user's speed.
                // Otherwise it uses speed 9, unless the syringe is an air syringe, which keeps the
                // user's speed.
                if (Volume.Value > ASStatic.Config.Syringe.MaxVolume*ASStatic.MaxSafeVolumePercent)
                {
                    compiler.MovePistonToDown((byte)Speed.Value);
                }
                else
                {
                    compiler.MovePistonToDown(ASStatic.Config.Syringe.IsAirSyringe ? (byte) Speed.Value : (byte) 9);
                }

                if (ASStatic.Config.ASType == ASType.AS2MChinaSpec) compiler.EndLoop();
                else if (Count.Value > 1) compiler.Cycle((byte) (Count.Value-1));
            }

            if ( ASStatic.Config.Syringe.IsAirSyringe )
            {
                compiler.Wait(ASStatic.DefWaitTime);
                compiler.MoveCarretByDepth(AS2MParameters.VialDepth.Value, ASStatic.MaxCarretSpeed);
            }

            // The final draw is split across injections, e.g. Volume 4 with InjectionCount 2 draws
            // 2. The passes above use GetSampleWashingVolume(Volume) instead.
            compiler.MovePiston(Volume.Value / InjectionCount, (byte)Speed.Value);
            compiler.WaitTime(Delay.Value);
            compiler.MoveCarretBySensorsToUp(ASStatic.DefCarretSpeed);
        }

        public override void TouchVial(IASCompiler compiler)
        {
            compiler.MoveCassete(ASStatic.SampleVial);
            Touch(compiler);
        }
    }

    /// <summary>
    /// Этап трехслойного забора
    /// </summary>
    public class SamplingSandwich : SamplingBase
    {
        public SamplingSandwich()
        {
            Guid = "{3B525262-7720-40D1-8243-BD2C17ECC3D8}";
            VolumeUp = CreateParameter<double>(Resources.SamplingSandwich_VolumeUp, 1);
            VolumeDown = CreateParameter<double>(Resources.SamplingSandwich_VolumeDown, 1);
            AddToVolumeControl(VolumeUp);
            AddToVolumeControl(VolumeDown);
            SetIndex(VolumeUp, 2);
            CheckForSumVolume();
        }

        public Parameter<double> VolumeUp { get; private set; }
        public Parameter<double> VolumeDown { get; private set; }

        public override void Compile(IASCompiler compiler, int startChannel)
        {
            SampleSandwich(compiler, ASStatic.SampleVial, VolumeUp.Value, Volume.Value, VolumeDown.Value );
        }

        /// <summary>
        /// MovePiston receives the running total, not the layer size. With start 0 and layers 1, 2
        /// and 1, the targets are 1, 3 and 4. A zero layer emits no move but adds nothing to the
        /// total. The carriage is lowered to vial depth, and raised again, only for the middle
        /// layer. The upper and lower layers are drawn wherever the carriage is.
        /// </summary>
        protected void SampleSandwich(IASCompiler compiler, ushort vial, double upVolume, double midVolume, double downVolume, double startVolume = 0)
        {
            compiler.SetState(AS3DState.Sampling);

            compiler.MoveCassete(vial);
            double resultV = startVolume + upVolume;
            if (upVolume > 0)
                compiler.MovePiston(resultV, (byte)Speed.Value);
            resultV += midVolume;
            if (midVolume > 0)
            {
                compiler.MoveCarretByDepth(AS2MParameters.VialDepth.Value, ASStatic.MaxCarretSpeed);
                compiler.MovePiston(resultV, (byte)Speed.Value);
                compiler.Wait(ASStatic.DefWaitTime);
                compiler.MoveCarretBySensorsToUp(ASStatic.DefCarretSpeed);
            }
            resultV += downVolume;
            if (downVolume > 0)
                compiler.MovePiston(resultV, (byte)Speed.Value);

            compiler.Wait(ASStatic.DefWaitTime);
        }

        public override void TouchVial(IASCompiler compiler)
        {
            compiler.MoveCassete(ASStatic.SampleVial);
            Touch(compiler);
        }
    }

    /// <summary>
    /// Этап трехслойного забора с растворителем
    /// </summary>
    public class SamplingSandwichWithSolvent : SamplingSandwich
    {
        public SamplingSandwichWithSolvent()
        {
            Guid = "{F1E79178-A99C-4C21-B662-8EB2A338CB22}";
            VolumeMid = CreateParameter<double>(Resources.SamplingSandwichWithSolvent_VolumeMid, 1);
            SolventVolume = CreateParameter<double>(Resources.SolventWashing_Volume, 1);
            SolventVials = CreateParameter(Resources.SamplingSandwichWithSolvent_SolventVial, ASSolventVials.SourceB);
            SolventVials.ReverseOrder = true;
            SolventVials.IsVisible = true;
            AddToVolumeControl(VolumeMid);
            AddToVolumeControl(SolventVolume);
            SetIndex(SolventVials, 2);
            SetIndex(SolventVolume, 4);
            SetIndex(VolumeMid, 5);

            SetMinMaxSolventVials();
        }

        protected override void ASTypeChanged()
        {
            SetMinMaxSolventVials();
        }

        /// <summary>
        /// Only AS3D limits the solvent vial to the range Source through SourceB and enables the
        /// range check. Other types switch the check off, leaving Min and Max as they were.
        /// </summary>
        private void SetMinMaxSolventVials()
        {
            if (ASStatic.Config.ASType == ASType.AS3D)
            {
                SolventVials.Min = ASSolventVials.Source;
                SolventVials.Max = ASSolventVials.SourceB;
                SolventVials.NeedRangeCheck = true;
            }
            else
                SolventVials.NeedRangeCheck = false;
        }

        public Parameter<double> VolumeMid { get; private set; }
        public Parameter<double> SolventVolume { get; private set; }
        public Parameter<ASSolventVials> SolventVials { get; private set; }

        /// <summary>
        /// The first call draws VolumeUp, then SolventVolume at depth in the solvent vial, then
        /// VolumeMid. The second call skips the upper layer and starts from the sum of those three,
        /// so the piston targets continue. With every volume at 1, the targets run 1, 2, 3, then 4,
        /// 5.
        /// </summary>
        public override void Compile(IASCompiler compiler, int startChannel)
        {
            compiler.SetState(AS3DState.Sampling);

            SampleSandwich(compiler, ASStatic.GetVialCode(SolventVials.Value), VolumeUp.Value, SolventVolume.Value, VolumeMid.Value);
            SampleSandwich(compiler, ASStatic.SampleVial, 0d, Volume.Value, VolumeDown.Value, VolumeUp.Value + SolventVolume.Value + VolumeMid.Value);
        }

        public override void TouchVial(IASCompiler compiler)
        {
            compiler.MoveCassete(SolventVials.Value);
            Touch(compiler);
        }
    }

    /// <summary>
    /// Этап трехслойного забора со стандартом
    /// </summary>
    public class SamplingSandwichWithStandart : SamplingSandwich
    {
        public SamplingSandwichWithStandart()
        {
            Guid = "{F9C3209E-2516-4828-8ACD-0C750765438F}";
            VolumeMid = CreateParameter<double>(Resources.SamplingSandwichWithSolvent_VolumeMid, 1);
            StandartVolume = CreateParameter<double>(Resources.SamplingSandwichWithStandart_StandartVolume, 1);
            StandartVials = CreateParameter<int>(Resources.SamplingSandwichWithStandart_StandartVial, 2);
            AddToVolumeControl(VolumeMid);
            AddToVolumeControl(StandartVolume);
            SetIndex(StandartVials, 2);
            SetIndex(StandartVolume, 4);
            SetIndex(VolumeMid, 5);
        }

        public Parameter<double> VolumeMid { get; private set; }
        public Parameter<double> StandartVolume { get; private set; }
        public Parameter<int> StandartVials { get; private set; }

        /// <summary>
        /// Same two-call pattern as the solvent variant, with the standard's vial number cast to
        /// byte as the vial code. With every volume at 1, the piston targets run 1, 2, 3, then 4,
        /// 5.
        /// </summary>
        public override void Compile(IASCompiler compiler, int startChannel)
        {
            compiler.SetState(AS3DState.Sampling);

            SampleSandwich(compiler, (byte) StandartVials.Value, VolumeUp.Value, StandartVolume.Value, VolumeMid.Value);
            SampleSandwich(compiler, ASStatic.SampleVial, 0d, Volume.Value, VolumeDown.Value, VolumeUp.Value + StandartVolume.Value + VolumeMid.Value);
        }

        public override void TouchVial(IASCompiler compiler)
        {
            compiler.MoveCassete((byte)StandartVials.Value );
            Touch(compiler);
        }
    }
}
