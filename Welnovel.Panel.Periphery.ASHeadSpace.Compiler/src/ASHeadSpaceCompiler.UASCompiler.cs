/*
 * Translates high-level sampler actions into an instruction stream: most methods load operands
 * into Ax and Bx through CommandBuilder and then emit one device command that reads them.
 * Instructions are appended in call order, so the program runs steps in the order the caller
 * invokes these methods. StartSequence resets the compiler and must come first, and Finish appends
 * the closing Ret. Loop and EndLoop wrap a repeated block using the base class cycle helpers with
 * Cx as the counter. Several members throw NotImplementedException or emit nothing.
 */
using System;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class UASCompiler : ASHeadSpaceCompiler, IASCompiler
    {
        #region IASCompiler Members

        public void StartSequence()
        {
            InitCompiler();
            // The jump is emitted with target 0; its stored place goes straight to RefreshPlace,
            // so it is resolved against the position that follows it.
            CommandBuilder.Jmp(0);
            ushort startPos = StoreJmpPlace();
            RefreshPlace(startPos);
        }

        public void SetThermostatTemperature(double thermostatTemp)
        {
            var asTemp = ModelCommon.ToAsTemperature(thermostatTemp);
            // A zero converted temperature emits nothing, whereas SetNeedleTemperature always
            // emits its command.
            if (asTemp == 0)
                return;
            // Bx selects which heater SetTemp acts on: 1 here, 10 for the needle.
            CommandBuilder.Mov(Reg.Bx, 1);
            CommandBuilder.Mov(Reg.Ax, asTemp);
            CommandBuilder.SetTemp();
        }

        public void SetNeedleTemperature(double needleTemp)
        {
            CommandBuilder.Mov(Reg.Bx, 10);
            CommandBuilder.Mov(Reg.Ax, ModelCommon.ToAsTemperature(needleTemp));
            CommandBuilder.SetTemp();
        }

        public void MoveToIncubator(int incubatorNum)
        {
            CommandBuilder.Mov(Reg.Ax, incubatorNum);
            CommandBuilder.MovIncubatorPos();
        }

        public void MoveVialToIncubator(int vialNum, int incubatorNum)
        {
            // Vial goes in the high byte and incubator in the low byte: vial 3, incubator 2 gives
            // 0x0302 = 770.
            CommandBuilder.Mov(Reg.Ax, (vialNum << 8) | incubatorNum);
            CommandBuilder.MovVialToIncubator();
        }

        public void MoveIncubatorToVial(int vialNum, int incubatorNum)
        {
            CommandBuilder.Mov(Reg.Ax, (vialNum << 8) | incubatorNum);
            CommandBuilder.MovIncubatorToVial();
        }

        public void Shaker(double on, double off, double freq)
        {
            // On time fills the upper 16 bits and off time the lower 16, with fractions truncated
            // by the casts: on 5.7 and off 2 give (5 << 16) | 2 = 327682.
            CommandBuilder.Mov(Reg.Ax, ((int) on << 16) | (int) off);
            CommandBuilder.Mov(Reg.Bx, (int) freq);
            CommandBuilder.Shaker();
        }

        public void ShakerOff()
        {
            CommandBuilder.Mov(Reg.Ax, 0);
            CommandBuilder.Mov(Reg.Bx, 0);
            CommandBuilder.Shaker();
        }

        public void StorePosition()
        {
            throw new NotImplementedException();
        }
        public long GetCurrentPosition()
        {
            throw new NotImplementedException();
        }

        public void MoveCassete(ushort position)
        {
            CommandBuilder.Mov(Reg.Ax, position);
            CommandBuilder.MovVialPos();
        }

        public void MoveCassete(Enum vial)
        {
            // The enum's numeric value becomes the cassette position; Convert.ToUInt16 throws
            // OverflowException for values outside 0..65535.
            MoveCassete(Convert.ToUInt16(vial));
        }

        public void MoveCarretBySensors(byte position, byte speed)
        {
            // Position 1 targets the configured maximum vial depth and 2 the maximum evaporator
            // depth; any other value clears Ax to 0.
            switch (position)
            {
                case 1:
                    CommandBuilder.Mov(Reg.Ax, ASStatic.CarretSteps(ASStatic.Config.MaxVialDepth));
                    break;
                case 2:
                    CommandBuilder.Mov(Reg.Ax, ASStatic.CarretSteps(ASStatic.Config.MaxEvaporatorDepth));
                    break;
                default:
                    CommandBuilder.Xor(Reg.Ax, Reg.Ax);
                    break;
            }
            CommandBuilder.Mov(Reg.Bx, ToAsSpeed(speed));
            CommandBuilder.MovCarret();
        }

        public void MoveCarretBySensorsToUp(byte speed)
        {
            // Ax = -1 requests the sensor-limited upward move instead of a step count, as in
            // MovePistonToWashUpPosition.
            CommandBuilder.Mov(Reg.Ax, -1);
            CommandBuilder.Mov(Reg.Bx, ToAsSpeed(speed));
            CommandBuilder.MovCarret();
        }

        public void MoveCarretBySteps(ushort position, byte speed)
        {
            CommandBuilder.Mov(Reg.Ax, position);
            CommandBuilder.Mov(Reg.Bx, ToAsSpeed(speed));
            CommandBuilder.MovCarret();
        }
        public void MoveCarretByStepsEx(double position, byte speed)
        {
            // Rounds half away from zero before the cast, so 2.5 becomes 3 steps.
            MoveCarretBySteps(
                (ushort)Math.Round(position, MidpointRounding.AwayFromZero),
                speed);
        }

        public void MoveCarretByDepth(double depth, byte speed)
        {
            MoveCarretBySteps(ASStatic.CarretSteps(depth), speed);
        }

        public void MoveCarretByEvaporatorDepth(double depth, double max, byte speed)
        {
            MoveCarretBySteps(ASStatic.CarretSteps(depth), speed);
        }

        public void EnterProbe(ushort steps, byte speed)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Maps speed levels 1 to 10 onto increasing device speeds; any other level, including 0,
        /// falls back to 224, the same as level 4.
        /// </summary>
        private int ToAsSpeed(byte speed)
        {
            switch (speed)
            {
                case 1: return 128;
                case 2: return 150;
                case 3: return 180;
                case 4: return 224;
                case 5: return 300;
                case 6: return 450;
                case 7: return 600;
                case 8: return 900;
                case 9: return 1786;
                case 10: return 3290;
                default: return 224;
            }
        }

        public void MovePiston(ushort position, byte speed)
        {
            CommandBuilder.Mov(Reg.Ax, position);
            CommandBuilder.Mov(Reg.Bx, ToAsSpeed(speed));
            CommandBuilder.MovPiston();
        }

        public void MovePistonEx(double position, byte speed)
        {
            MovePiston(
                (ushort)Math.Round(position, MidpointRounding.AwayFromZero),
                speed);
        }

        public void MovePiston(double volume, byte speeed)
        {
            // The syringe configuration converts the volume to piston steps, then the step
            // overload emits the move.
            MovePiston(ASStatic.Config.Syringe.VolumeToSteps(volume), speeed);
        }

        public void MovePistonToWashUpPosition(byte speed)
        {
            CommandBuilder.Mov(Reg.Ax, -1);
            CommandBuilder.Mov(Reg.Bx, ToAsSpeed(speed));
            CommandBuilder.MovPiston();
        }

        public void MovePistonToDown(byte speed)
        {
            // The ushort cast selects the step overload; a plain 0 would not call the step
            // overload, because MovePiston(double, byte) also accepts it.
            MovePiston((ushort)0, speed);
        }

        [System.ComponentModel.Localizable(false)]
        public void Cycle(byte count)
        {
            // Both Cycle overloads always throw; repeated blocks are built with Loop and EndLoop.
            throw new NotImplementedException("Надо использовать loop/endloop");
        }

        [System.ComponentModel.Localizable(false)]
        public void Cycle(byte count, long position)
        {
            throw new NotImplementedException("Надо использовать loop/endloop");
        }

        public void Loop(int count)
        {
            // Loop and EndLoop must be paired, and both use Cx as the loop register.
            base.Cycle(count, Reg.Cx);
        }

        public void EndLoop()
        {
            EndCycle(Reg.Cx);
        }
        public void StartTimer(byte num, double time)
        {
            // Duration is rounded half away from zero into Ax, with the timer number in Bx.
            CommandBuilder.Mov(Reg.Ax, (int)Math.Round(time, MidpointRounding.AwayFromZero));
            CommandBuilder.Mov(Reg.Bx, num);
            CommandBuilder.StartTimer();
        }
        public void WaitEndTimer(byte num)
        {
            // The timer value arrives in Rx and is copied to Ax, which the conditional jump tests.
            CommandBuilder.GetTimer(num);
            CommandBuilder.Mov(Reg.Ax, Reg.Rx);
            CommandBuilder.JmpCondition(JmpEnum.JGE, 0);
            ushort jmpPlace = StoreJmpPlace();
            // Reached only when the jump is not taken, meaning the timer value is negative; Ax is
            // cleared so Sleep waits 0 instead. A value of 12 sleeps 12, and -3 sleeps 0.
            CommandBuilder.Xor(Reg.Ax, Reg.Ax);
            // Resolves the JGE placeholder to this point, so the jump skips only the clearing of
            // Ax.
            RefreshPlace(jmpPlace);
            CommandBuilder.Sleep();
        }
        public void StartGC(int startChannel)
        {
            CommandBuilder.Mov(Reg.Ax, startChannel);
            CommandBuilder.StartAnalys();
        }

        public void StopGC()
        {
            CommandBuilder.Mov(Reg.Ax, 1);
            CommandBuilder.StopAnalys();
        }

        public void Wait(uint time)
        {
            // Milliseconds become whole seconds, rounded half away from zero: 1499 gives 1, 1500
            // gives 2, and 499 gives 0, which emits nothing.
            int seconds = (int)Math.Round((double)time / 1000, MidpointRounding.AwayFromZero);
            if (seconds <= 0)
                return;
            CommandBuilder.Mov(Reg.Ax, seconds);
            CommandBuilder.Sleep();
        }

        public void WaitTime(double time)
        {
            // Seconds go to milliseconds and Wait rounds back to whole seconds: 2.3 s gives 2300
            // ms, then 2 s.
            Wait((uint)Math.Round(time * 1000, MidpointRounding.AwayFromZero));
        }

        public void Valve(byte value)
        {
            CommandBuilder.Mov(Reg.Ax, value);
            CommandBuilder.Valve();
        }

        public void ValveOn()
        {
            Valve(1);
        }

        public void ValveOff()
        {
            Valve(0);
        }

        /// <summary>
        /// Emits no instructions.
        /// </summary>
        public void SetState(AS3DState state)
        {
        }

        public void WaitOnNewState(double delay)
        {
            throw new NotImplementedException();
        }

        public void MoveToEvaporator(byte num)
        {
            CommandBuilder.Mov(Reg.Ax, num);
            CommandBuilder.MovEvaporatorPos();
        }

        public void Finish()
        {
            // Ret ends the compiled program, so it belongs after every other step.
            CommandBuilder.Ret();
        }

        #endregion
    }
}
