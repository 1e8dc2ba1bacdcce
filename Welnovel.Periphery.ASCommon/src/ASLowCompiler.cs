/*
 * Translates autosampler actions into instructions for the classic machine by calling the
 * ClassicCompiler base for carriage, piston, cassette, valve, wait and raw write instructions.
 * Each action chooses its variant by config.ASType: ASHigh gets step counts from depth divided by
 * PP4, long waits and state instructions, while other types use fixed offsets, sensor stops, short
 * waits and extra closing bytes. Speeds given as Int32 pass through SpeedToHz before reaching the
 * Hz methods. Some piston and evaporator methods set the inherited _blockText flag before a move
 * and then add their own description text. Instructions of the modern machine throw
 * NotSupportedException.
 */
using System;


using Welnovel.PeripheryPlugin.Common;

using Welnovel.Periphery.Compilers;
using System.ComponentModel;

namespace Welnovel.Periphery.ASCommon
{
    /// <summary>
    /// Компилятор для ASLow
    /// </summary>
    [Localizable(false)]
    public class ASLowCompiler: ClassicCompiler, IASCompiler
    {
        /// <summary>
        /// Supplies ASType, the PP constants, the syringe and the vial and evaporator sizes that
        /// the branches below read.
        /// </summary>
        private readonly BaseASConfig _config;

        public ASLowCompiler(BaseASConfig config, Func<Int32, UInt16> speedToHz)
        {
            _config = config;
            // Without a converter the speed is cast straight to UInt16, which in the default
            // unchecked context keeps only the low 16 bits, so 70000 becomes 4464.
            SpeedToHz = speedToHz ?? (a => (UInt16)a);
        }

        protected Func<Int32, UInt16> SpeedToHz { get; private set; }

        #region IASCompiler Members

        /// <summary>
        /// Вычислять кол-во шагов каретки по координате Y
        /// </summary>
        private UInt16 CarretSteps(Double value)
        {
            // Rounds half away from zero: with PP4 = 0.5, a value of 10.25 gives 20.5 and then 21
            // steps.
            return (UInt16)Math.Round(value / _config.PP4, MidpointRounding.AwayFromZero);
        }

        public void MoveCassete(Enum vial)
        {
            // The enum is converted to its number and goes through the UInt16 overload at the end
            // of the class.
            MoveCassete(Convert.ToUInt16(vial));
        }

        public void MoveCarretBySensors(SensorPosition position, Byte speed)
        {
            // Only Up is handled; any other position throws PeripheryException.
            if (position == SensorPosition.Up)
            {
                MoveCarretBySensorsToUp(speed);
                return;
            }
            throw new PeripheryException("Непонятно зачем двигать по датчикам " + position);
        }

        public void MoveCarretByDepth(Double depth, Byte speed)
        {
            // ASHigh converts the depth straight to steps; the other types add offsets below.
            if (_config.ASType == ASType.ASHigh)
            {
                MoveCarretBySteps((Int32)CarretSteps(depth), speed);
                return;
            }
            // Comparing against Double.Epsilon makes this an exact match with MaxVialDepth; only
            // then, and only for a non-air syringe, the carriage stops by sensor through the
            // inherited byte overload with argument 1.
            if (Math.Abs(depth - _config.MaxVialDepth) < Double.Epsilon && !_config.Syringe.IsAirSyringe)
            {
                MoveCarretBySensors((Byte)1, speed); 
            }
            else
            {
                // Example: PP6 = 100, depth = 20, NeedleLength = 50, PP4 = 0.5 gives (100 + 20 -
                // 50 + 43 - 8) / 0.5 = 210 steps.
                MoveCarretBySteps(
                    (Int32)(UInt16)Math.Round(
                        (_config.PP6 + (depth - _config.Syringe.NeedleLength + 43) - 8)/_config.PP4,
                        MidpointRounding.AwayFromZero), speed);
            }
        }

        public void MoveCarretByEvaporatorDepth(Double depth, Double max, Byte speed)
        {
            if (_config.ASType == ASType.ASHigh)
            {
                // ASHigh adds EvaporatorWidth to the depth: depth 10, width 5 and PP4 0.5 give 30
                // steps.
                MoveCarretBySteps((Int32)CarretSteps(depth + _config.EvaporatorWidth), speed);
                return;
            }
            // A depth exactly equal to max switches to the sensor move with argument 2.
            if (Math.Abs(depth - max) < Double.Epsilon)
            {
                MoveCarretBySensors((Byte)2, speed);
            }
            else
            {
                // Example: PP5 = 30, depth = 12, PP4 = 0.5 gives (30 + 12 - 2) / 0.5 = 80 steps.
                MoveCarretBySteps(
                    (Int32)(UInt16)
                    Math.Round(
                        (_config.PP5 + depth - 2)/_config.PP4,
                        MidpointRounding.AwayFromZero), speed);
            }
        }

        public void MovePiston(Int16 position, Int32 speed)
        {
            MovePistonHz(position, SpeedToHz(speed));
        }

        public void MovePistonByVolumeHz(Double volume, UInt16 speed)
        {
            // The conversion from volume to steps is left to the syringe settings, using PP3.
            MovePistonHz(_config.Syringe.VolumeToSteps(volume, _config.PP3), speed);
        }

        public void MovePistonByVolume(Double volume, Int32 speed)
        {
            MovePistonByVolumeHz(volume, SpeedToHz(speed));
        }

        public void MovePistonToWashUpPositionHz(UInt16 speed)
        {
            // The flag is set before MovePistonHz runs, and this method's own AddText follows the
            // move; -1 is the position passed for the wash-up move.
            _blockText = true;
            MovePistonHz(-1, speed);
            AddText("Поднять поршень в позицию для промывки Сверху Скорость={0}", speed);
        }

        public void MovePistonToWashUpPosition(Int32 speed)
        {
            MovePistonToWashUpPositionHz(SpeedToHz(speed));
        }

        public void MovePistonToDownHz(UInt16 speed)
        {
            _blockText = true;
            // 0 is the position passed for the fully-down move, with the same order of flag, move
            // and text as the wash-up method.
            MovePistonHz(0, speed);
            AddText("Опустить поршень до упора вниз Скорость={0}", speed);
        }

        public void MovePistonToDown(Int32 speed)
        {
            MovePistonToDownHz(SpeedToHz(speed));
        }

        public Boolean EnterProbe(Double depth, Int32 speed, Double timeBefore, Double timeAfter, Int32 startChannel, Double sampleVolume, Int32 evaporatorPosition = 0)
        {
            return false;
        }

        public void Wait(UInt32 time)
        {
            // A zero wait writes nothing.
            if (time == 0)
                return;

            if (_config.ASType == ASType.ASHigh)
            {
                WaitLong(time);
                return;
            }
            WaitShort(time);
        }

        public void WaitTime(Double time)
        {
            // Seconds become milliseconds, rounded half away from zero: 1.5 becomes 1500, while
            // 0.0004 rounds to 0 and Wait then writes nothing.
            Wait((UInt32)Math.Round(time * 1000, MidpointRounding.AwayFromZero));
        }

        public void Valve(ValveState state)
        {
            // The enum's numeric value goes to the inherited byte overload.
            Valve((Byte)state);
        }

        public override void SetState(Byte state)
        {
            // States are sent only for ASHigh; other types ignore the call.
            if (_config.ASType != ASType.ASHigh)
                return;
            base.SetState(state);
        }

        public void WaitOnNewState(Double delay)
        {
            // ASHigh only: two fixed bytes are written, then the wait follows.
            if (_config.ASType != ASType.ASHigh)
                return;
            Write(new Byte[] { 14, 8 });
            // The delay is in minutes: 0.5 gives 30 seconds, which WaitTime turns into 30000 ms.
            WaitTime(delay * 60);
            AddText("Двойной ввод Время={0} мин", delay);
        }

        public void MoveToEvaporator(Byte num)
        {
            _blockText = true;
            // ASHigh encodes the evaporator as (num - 1) with 0xE0 OR-ed in, so num 1 gives 0xE0
            // and num 3 gives 0xE2; num 0 wraps to 255 in the byte cast and stays 0xFF. Other
            // types always go to position 0.
            if(_config.ASType == ASType.ASHigh)
                MoveCassete((UInt16)((Byte)(num - 1) | 0xE0));
            else
                MoveCassete((UInt16) 0);
            AddText("Идти в испаритель Номер={0}", num);
        }

        public override byte[] Finish()
        {
            // ASHigh and ASLow_2 skip the extra bytes; for other types they are written before
            // base.Finish builds the result.
            if(_config.ASType != ASType.ASHigh && _config.ASType != ASType.ASLow_2)
                Write(new Byte[] { 6, 128, 0 });
            return base.Finish();
        }

        public void SetStage(Int32 stage)
        {
            // для ASLow не используется
        }

        public void SetGoal(Goal goal)
        {
            // для ASLow не используется
        }

        #endregion

        // The classic machine has none of these instructions of the modern one.
        public void MoveCassete(UInt16[] positions) { throw new NotSupportedException(); }
        public void TopWashingMoveCassete(UInt16[] positions) { throw new NotSupportedException(); }
        public void StartTimer(Byte num, Double time) { throw new NotSupportedException(); }
        public void WaitEndTimer(Byte num) { throw new NotSupportedException(); }
        public void StartStopwatch(Int32 num) { throw new NotSupportedException(); }
        public void FinishStopwatch(Int32 num) { throw new NotSupportedException(); }
        public void SmartWait(Double time) { throw new NotSupportedException(); }
        public void GetFreeVial() { throw new NotSupportedException(); }
        public void MoveToLoadPosition(UInt16 position) { throw new NotSupportedException(); }
        public void CheckVialPosition(UInt16 position) { throw new NotSupportedException(); }

        public void MoveCassete(UInt16 position, PositionPurpose? purpose = null)
        {
            // Forwards only the position to the inherited instruction.
            base.MoveCassete(position);
        }
    }
}
