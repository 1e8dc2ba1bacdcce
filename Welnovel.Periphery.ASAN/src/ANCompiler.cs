/*
 * Translates autosampler method settings into a byte program by emitting device commands through
 * the inherited command builder, between a StartSequence call and a Finish call that returns the
 * bytes. CompileMethod runs the stages in a fixed order: heating and shaker, vial to incubator,
 * liquid mix, pre-purge, sampling, injection, vial back, water wash and post-purge. It reports
 * each stage to the plugin before that stage's commands. Physical quantities become hardware codes
 * through the multiplier constants, and the speed and volume conversions are also divided by the
 * syringe volume given to the constructor. Several stages emit nothing when their settings are
 * inactive.
 */
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.Compilers;

namespace Welnovel.Periphery.ASAN
{
    public class ANCompiler : ASModernCompiler
    {
        #region Const

        public const double MinVialDepth = 4.0;

        public const int SlivVial = 1;
        public const int DefIncubatorPos = 1;
        public const int DefCarretSpeed = 5;

        public const double MultiplierSec = 1.0;
        public const double MultiplierMin = 60;
        public const double MultiplierSpeed = 400.0 / 30;            //Перевод из мкл/мин в код скорости
        public const double MultiplierSteps = 400.0 / 30;            //Перевод из мм в шаги
        public const double MultiplierVolume = 800.0;                //Перевод из мкл в код объема
        public const double MultiplierTemp = 10;                     //Перевод из градусов цельсий в код температуры

        #endregion

        /// <summary>
        /// Divisor in the speed and volume conversions, so it must be non-zero; it is set once by
        /// the constructor.
        /// </summary>
        protected double _syringeVolume { get; private set; }

        public ANCompiler(double syringeVolume)
        {
            _syringeVolume = syringeVolume;
        }

        /// <summary>
        /// Builds a program holding only the pre-purge, and the piston moves at the sampling speed.
        /// </summary>
        public byte[] TestCompile(ANMethod method, int startChannel, ushort sampleVial, ushort evaporatorNumber)
        {
            StartSequence(true);
            CompileBlowdown(method.BlowdownBefore, method.Sampling.Speed);
            return Finish();
        }

        public byte[] CompileMethod(ANMethod method, int startChannel, ushort sampleVial, ushort evaporatorNumber)
        {
            StartSequence(true);

            // Stage reports are emitted even when the stage's own settings are inactive and its
            // compile step adds nothing.
            SendStage(ANRunStage.Heat);
            CompileTempMethod(method.Common);
            CompileShaker(method.Shaker);

            SendStage(ANRunStage.MoveVialToIncubator, sampleVial, 2);
            MoveVialToIncubator(sampleVial);

            // For sample vials up to 17 the default mix vial is 4, and from 18 up it is 5, unless
            // the settings name a vial explicitly.
            var liqudVialNumber = GetLiquidVialNumber(method.LiquidMix, sampleVial);
            SendStage(ANRunStage.LiquidMix, liqudVialNumber);
            CompileLiquidMix(method.LiquidMix, liqudVialNumber);

            SendStage(ANRunStage.BlowdownBefore);
            CompileBlowdown(method.BlowdownBefore, method.Sampling.Speed);

            SendStage(ANRunStage.Sampling);
            // The pre-purge volume is passed only when the purge is active, as a pre-draw.
            CompileSampling(method.Sampling, method.BlowdownBefore.IsActive ? method.BlowdownBefore.Volume : 0);

            // The evaporator number and start channel go into R1 and R2 for the plugin, and the
            // same values drive the injection commands.
            SendStage(ANRunStage.Injection, evaporatorNumber, startChannel);
            CompileInjection(method.Injection, evaporatorNumber, startChannel);

            SendStage(ANRunStage.MoveIncubatorToVial, 2, sampleVial);
            MoveIncubatorToVial(sampleVial);

            // No stage is reported before this call because the water wash reports one stage for
            // each wash vial itself.
            CompileWaterWash(method.WaterWash, sampleVial);

            SendStage(ANRunStage.BlowdownAfter);
            // The post-purge also runs at the sampling speed rather than a speed of its own.
            CompileBlowdown(method.BlowdownAfter, method.Sampling.Speed);

            return Finish();
        }

        /// <summary>
        /// Reports the stage in Rx and optional arguments in R1 and R2 to the plugin; a negative
        /// argument leaves that register unchanged.
        /// </summary>
        private void SendStage(ANRunStage stage, int add1 = -1, int add2 = -1)
        {
            CommandBuilder.Mov(Reg.Rx, (int)stage);
            if (add1 >= 0)
                CommandBuilder.Mov(Reg.R1, add1);
            if (add2 >= 0)
                CommandBuilder.Mov(Reg.R2, add2);
            CommandBuilder.SendToPlugin();
        }

        /// <summary>
        /// When isTempMethod is true, builds a standalone program wrapped in StartSequence, Ret and
        /// Finish. Otherwise it appends the commands to the program already being built and returns
        /// an empty array. Temperatures pass through ToAsTemperature.
        /// </summary>
        public byte[] CompileTempMethod(double thermostatTemp, double syringeTemp, double needleTemp, bool autoStart, bool isTempMethod)
        {
            if (isTempMethod)
                StartSequence(true);
            if (autoStart)
                CommandBuilder.Nop();

            // Bx selects the heater: 0 for the syringe, 1 for the thermostat, 10 for the needle.
            CommandBuilder.Xor(Reg.Bx, Reg.Bx);

            // Ax is reloaded with a temperature code just before each SetTemp, while Bx is
            // switched between the calls.
            CommandBuilder.Mov(Reg.Ax, ToAsTemperature(syringeTemp));
            CommandBuilder.SetTemp();
            CommandBuilder.Add(Reg.Bx, 1);

            CommandBuilder.Mov(Reg.Ax, ToAsTemperature(thermostatTemp));
            CommandBuilder.SetTemp();

            CommandBuilder.Mov(Reg.Bx, 10);
            CommandBuilder.Mov(Reg.Ax, ToAsTemperature(needleTemp));
            CommandBuilder.SetTemp();

            if (isTempMethod)
            {
                CommandBuilder.Ret();
                return Finish();
            }

            return new byte[0];
        }

        /// <summary>
        /// Picks a vial by sample position: 17 gives vial1, and 18 or above gives vial2.
        /// </summary>
        private static int GetVialNumber(int sampleVialNumber, int vial1, int vial2)
        {
            return sampleVialNumber < 18 ? vial1 : vial2;
        }

        public static int GetLiquidVialNumber(LiquidMix liquidMix, ushort sampleVial)
        {
            var number = GetVialNumber(sampleVial, 4, 5);
            // Any other MixVial value keeps the position-based default.
            switch (liquidMix.MixVial)
            {
                case LiquidMixVials.Vial4:
                    number = 4;
                    break;
                case LiquidMixVials.Vial5:
                    number = 5;
                    break;
            }
            return number;
        }

        /// <summary>
        /// Draws liquid from the mix vial at full depth, optionally pumping SyringeCount times
        /// first. It then carries the liquid to the incubator, expels it at half of MaxVialDepth
        /// and lifts the carriage.
        /// </summary>
        private void CompileLiquidMix(LiquidMix liquidMix, int liqudVialNumber)
        {
            if (!liquidMix.IsActive) 
                return;
            MoveToVial(liqudVialNumber);
            MoveCarretByDepth(MaxVialDepth);
            // With a count of zero no cycle is emitted, leaving only the single final draw.
            if (liquidMix.SyringeCount > 0)
            {
                BeginCycle(liquidMix.SyringeCount);
                MovePistonByVolumeEx(liquidMix.Volume, liquidMix.Speed);
                WaitTime(liquidMix.PistonLatency);
                MovePistonToDownEx(liquidMix.Speed);
                EndCycle(liquidMix.SyringeCount);
            }
            MovePistonByVolumeEx(liquidMix.Volume, liquidMix.Speed);
            WaitTime(liquidMix.PistonLatency);
            // The lift comes before MoveToIncubator, so the carriage travels raised.
            MoveCarretBySensorsToUp(DefCarretSpeed);
            MoveToIncubator();
            MoveCarretByDepth(MaxVialDepth / 2);
            MovePistonToDownEx(liquidMix.Speed);
            MoveCarretUpDef();
        }

        /// <summary>
        /// Raises the piston to the wash position, holds the valve on (wash) for Duration minutes,
        /// then turns the valve off (sample) before pushing the piston down.
        /// </summary>
        protected void CompileBlowdown(BlowdownAfter blowdown, double speed)
        {
            if (!blowdown.IsActive) 
                return;
            MovePistonToWashUpPosition(speed);
            Valve(ValveState.On);
            // MultiplierMin turns minutes into the wait value: a Duration of 2 waits 120.
            WaitTime(blowdown.Duration * MultiplierMin);
            Valve(ValveState.Off);
            MovePistonToDownEx(speed);
        }

        /// <summary>
        /// A positive preVolume is drawn before moving to the incubator and is pushed out once the
        /// needle is at VialDepth, ahead of the pumping cycles and the final draw of Volume. With
        /// preVolume 0 both steps are skipped.
        /// </summary>
        protected void CompileSampling(SamplingAN sampling, double preVolume)
        {
            if (preVolume > 0)
                MovePistonByVolumeEx(preVolume, sampling.Speed);
            MoveToIncubator();
            MoveCarretByDepth(sampling.VialDepth);
            if (preVolume > 0)
            {
                MovePistonToDownEx(sampling.Speed);
                WaitTime(sampling.PistonLatency);
            }
            if (sampling.SyringeCount > 0)
            {
                BeginCycle(sampling.SyringeCount);
                MovePistonByVolumeEx(sampling.Volume, sampling.Speed);
                WaitTime(sampling.PistonLatency);
                MovePistonToDownEx(sampling.Speed);
                EndCycle(sampling.SyringeCount);
            }
            MovePistonByVolumeEx(sampling.Volume, sampling.Speed);
            WaitTime(sampling.PistonLatency);
            MoveCarretUpDef();
        }

        protected void CompileInjection(InjectionAN injection, ushort evaportaorNumber, int startChannel)
        {
            // StartGC is emitted after reaching the evaporator but before the needle is lowered,
            // so the start signal comes before the warm-up wait and the push.
            MoveToEvaporator(evaportaorNumber);
            StartGC(startChannel);
            MoveCarretByDepth(injection.EvaporatorDepth);
            WaitTime(injection.WarmTimeBefore);
            MovePistonToDownEx(injection.Speed);
            WaitTime(injection.WarmTimeAfter);
            MoveCarretUpDef();
        }

        protected void CompileWaterWash(WaterWash waterWash, ushort sampleVial)
        {
            if (!waterWash.IsActive || waterWash.CountWash == 0) 
                return;
            // Vial3 washes only vial 3 and Vial2 only vial 2, while any other choice washes 2 and
            // then 3.
            var firstVial = waterWash.WashVials == WaterWashVials.Vial3 ? 3 : 2;
            var lastVial = waterWash.WashVials == WaterWashVials.Vial2 ? 2 : 3;
            for (var vial = firstVial; vial <= lastVial; vial++)
            {
                SendStage(ANRunStage.WaterWash, vial);
                // Each cycle fills at full depth in the wash vial and empties into SlivVial at
                // MinVialDepth, repeated CountWash times per vial.
                BeginCycle(waterWash.CountWash);
                MoveToVial(vial);
                MoveCarretByDepth(MaxVialDepth);
                MovePistonByVolumeEx(waterWash.Volume, waterWash.Speed);
                WaitTime(waterWash.PistonLatency);
                MoveCarretUpDef();
                MoveToVial(SlivVial);
                MoveCarretByDepth(MinVialDepth);
                MovePistonToDownEx(waterWash.Speed);
                MoveCarretUpDef();
                EndCycle(waterWash.CountWash);
            }
        }

        protected void MovePistonToDownEx(double speed)
        {
            // Speed passes through ToAsSpeed and is cast to ushort, so the code has to fit 0 to
            // 65535.
            MovePistonToDownHz((ushort)ToAsSpeed(speed));
        }

        protected void MoveCarretUpDef()
        {
            MoveCarretBySensorsToUp(DefCarretSpeed);
        }

        protected void MovePistonToWashUpPosition(double speed)
        {
            MovePistonHz(-1, (ushort)ToAsSpeed(speed));
        }

        protected void MoveVialToIncubator(int vialPos)
        {
            MoveVialToIncubator(vialPos, DefIncubatorPos);
        }

        protected void MoveIncubatorToVial(int vialPos)
        {
            MoveIncubatorToVial(DefIncubatorPos, vialPos);
        }

        public void MoveToIncubator()
        {
            MoveToIncubator(DefIncubatorPos);
        }

        protected void MovePistonByVolumeEx(double volume, double speed)
        {
            // Volume becomes a step count cast to short, and speed a code cast to ushort. For
            // example, 5 with a syringe volume of 10 gives 400 steps. Both values have to fit
            // their type's range.
            MovePistonHz((short)VolumeToSteps(volume), (ushort)ToAsSpeed(speed));
        }

        public void MoveToVial(int vialPos)
        {
            CommandBuilder.Mov(Reg.Ax, vialPos);
            CommandBuilder.MovVialPos();
        }

        #region To hardware values

        private void CompileTempMethod(CommonParam param)
        {
            if (!param.IsActive) 
                return;
            // Needle temperature is always sent as 0 here. The commands join the current sequence
            // because isTempMethod is false.
            CompileTempMethod(param.ThermostatTemp, param.SyringeTemp, 0d, false, false);
        }

        private void CompileShaker(ShakerParam param)
        {
            if (!param.IsActive) 
                return;
            // Frequency is truncated to int, while on and off times are rounded by Sec2HSTime.
            SetShaker((int)param.ShakerFrequency, Sec2HSTime(param.ShakerTimeOn), Sec2HSTime(param.ShakerTimeOff));
        }

        public static int ToAsTemperature(double value)
        {
            // Halves round away from zero: 37.25 times 10 is 372.5, which gives 373.
            return (int)System.Math.Round(value * MultiplierTemp, System.MidpointRounding.AwayFromZero);
        }

        public int ToAsSpeed(double value)
        {
            return ToAsSpeed(value, _syringeVolume);
        }

        public static int ToAsSpeed(double value, double syringeVolume)
        {
            // The code is value times 400/30 divided by syringe volume: 30 with a volume of 10
            // gives 40.
            return (int)System.Math.Round(value * MultiplierSpeed / syringeVolume, System.MidpointRounding.AwayFromZero);
        }

        public int VolumeToSteps(double value)
        {
            return VolumeToSteps(value, _syringeVolume);
        }

        public static int VolumeToSteps(double value, double syringeVolume)
        {
            // The code is value times 800 divided by syringe volume, then rounded: 2.5 with a
            // volume of 100 gives 20.
            return (int)System.Math.Round(value * MultiplierVolume / syringeVolume, System.MidpointRounding.AwayFromZero);
        }

        #endregion

        protected void MoveCarretByDepth(double depth)
        {
            // Depth in millimetres becomes steps through DepthToSteps, and the carriage always
            // moves at DefCarretSpeed.
            MoveCarretBySteps(DepthToSteps(depth), DefCarretSpeed);
        }

        public static int DepthToSteps(double value)
        {
            // MinVialDepth of 4 times 400/30 is 53.33, which gives 53 steps.
            return (int)System.Math.Round(value * MultiplierSteps, System.MidpointRounding.AwayFromZero);
        }

        #region

        private int Sec2HSTime(double sec)
        {
            // Only rounds to whole units with halves away from zero, so 2.5 gives 3; the unit does
            // not change.
            return (int)System.Math.Round(sec, System.MidpointRounding.AwayFromZero);
        }

        #endregion
    }

}
