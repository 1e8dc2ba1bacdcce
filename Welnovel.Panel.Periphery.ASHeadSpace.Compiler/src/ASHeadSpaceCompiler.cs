/*
 * Generates a byte program for the headspace autosampler by emitting instructions through
 * ASParofazCommandBuilder into a MemoryStream, whose position serves as the 16-bit code address.
 * Compile(model) writes a start jump, a per-vial data table, the vial procedures and then the main
 * loop, and finally patches the start jump to point at the main loop. Forward jumps and addresses
 * are first emitted as 0 and later overwritten in place by RefreshPlace, so the procedures must be
 * written in the order Compile uses. At run time the procedures chain through timer events. Each
 * event's payload holds a vial index in its high 16 bits and a procedure address in its low 16
 * bits, and the main loop decodes the payload and calls that procedure.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.ComponentModel;
using System.IO;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    [Localizable(false)]
    public class ASHeadSpaceCompiler
    {
        protected ASParofazCommandBuilder CommandBuilder;
        /// <summary>
        /// Compile-time stack of code addresses shared by Cycle/EndCycle and
        /// StoreLabel/RestoreLabel. Pushes and pops must pair in LIFO order, or a loop jumps back
        /// to the wrong label.
        /// </summary>
        protected Stack<ushort> Stack;
        /// <summary>
        /// Timer index that MovIncubatorToEvaporator uses to time the blowdown-before phase.
        /// </summary>
        private const byte BlowDownTimer = 5;
        private const byte MoveVialTimer = 6;
        private const bool MoveTimeCorrect = false;
        protected ASModel _model;
        /// <summary>
        /// Set at the start of Compile(model) and embedded as a constant in ShiftTimer and in the
        /// main loop. InitCompiler does not reset it.
        /// </summary>
        protected int _samplingTime;

        public MemoryStream Stream { get; private set; }

        public const bool ZeroIncubationTime = false;

        public DebugInfoEx DebugInfo { get; private set; }
        
        /// <summary>
        /// Start addresses used by GetCurrentProcedure. Compile(model) adds only
        /// MovIncubatorToEvaporator and MovVialToIncubator, and InitCompiler replaces the
        /// dictionary on each compilation, so the Add calls never meet an old key.
        /// </summary>
        public Dictionary<Procedure, ushort> ProcAdresses { get; private set; }
        /// <summary>
        /// Address of the vial table's count byte; the 8-byte vial records start one byte later.
        /// </summary>
        public ushort BaseDataAdress { get; protected set; }
        public ushort BaseProcAddres { get; protected set; }
    
        /// <summary>
        /// Separates the debug-info text from the hex byte list in the CopyProgToClipboard output.
        /// </summary>
        public const string Delimiter = "###########----Welnovel ASHS Prog----#############";

        /// <summary>
        /// Start addresses of the emitted procedures, valid after Compile(model). Call instructions
        /// and timer payloads refer to them.
        /// </summary>
        public ushort GetVialInfoProc { get; private set; }
        public ushort MovVialToIncubator { get; private set; }
        public ushort MovIncubatorToEvaporator { get; private set; }
        public ushort MovVialToEvaporator { get; private set; }
        public ushort MovIncubatorToVial { get; private set; }
        public ushort MovIncubatorToVialPlace { get; private set; }
        public ushort ShiftTimer { get; private set; }

        /// <summary>
        /// The current write offset, used as the address of the next emitted instruction.
        /// </summary>
        public ushort Position { get { return (ushort)Stream.Position; } }

        #region Фонн

        /// <summary>
        /// Emits nothing when disabled. Otherwise it passes the duration in device time and the
        /// volume in syringe steps to WriteBlowdown.
        /// </summary>
        private void WriteBlowdownBefore(BlowdownBefore blowdown)
        {
            if (!blowdown.IsEnabled)
                return;
            WriteBlowdown(blowdown.Duration.Value.Minutes2ASTime(), blowdown.Volume.ToSteps(_model.Method.SyringeParam));
        }

        /// <summary>
        /// Same as the before variant, except the volume defaults to 0, so the final MovPiston in
        /// WriteBlowdown gets Ax = 0.
        /// </summary>
        private void WriteBlowdownAfter(BlowdownAfter blowdown)
        {
            if (!blowdown.IsEnabled)
                return;
            WriteBlowdown(blowdown.Duration.Value.Minutes2ASTime());
        }

        #endregion

        /// <summary>
        /// Device time reserved ahead of sampling: ASDefaultDeviceTime alone when blowdown-before
        /// is off, plus its duration when it is on. InitMemory subtracts this from each vial's
        /// incubation time, and MovIncubatorToEvaporator starts BlowDownTimer with it.
        /// </summary>
        public int BlowDownBeforeTime
        {
            get
            {
                if (!_model.Method.BlowdownBefore.IsEnabled)
                    return ModelCommon.ASDefaultDeviceTime;
                return _model.Method.BlowdownBefore.Duration.Value.Minutes2ASTime() + ModelCommon.ASDefaultDeviceTime;
            }
        }

        /// <summary>
        /// Wraps the sequence in Push/Pop of Ax and Bx so callers keep those registers. Ax starts
        /// at -1 for the first piston move, then 2 is added so Valve receives 1. After sleeping for
        /// duration, Valve gets 0 and the piston moves to volume. A duration below 1 emits nothing,
        /// and the speed falls back to 15 when the method has no Sampling.
        /// </summary>
        private void WriteBlowdown(int duration, int volume = 0)
        {
            var sampling = _model.Method.Sampling;
            var syringeParam = _model.Method.SyringeParam;
            var speed = sampling == null ? 15d.ToAsSpeed(syringeParam) : sampling.Speed.ToAsSpeed(syringeParam);
            if (duration < 1)
                return;
            CommandBuilder.Push(Reg.Ax);
            CommandBuilder.Push(Reg.Bx);
            CommandBuilder.Mov(Reg.Ax, -1);
            CommandBuilder.Mov(Reg.Bx, speed);
            CommandBuilder.MovPiston();
            CommandBuilder.Add(Reg.Ax, 2);
            CommandBuilder.Valve();
            CommandBuilder.Sleep(duration);
            CommandBuilder.Xor(Reg.Ax, Reg.Ax);
            CommandBuilder.Valve();
            CommandBuilder.Mov(Reg.Ax, volume);
            CommandBuilder.MovPiston();
            CommandBuilder.Pop(Reg.Bx);
            CommandBuilder.Pop(Reg.Ax);
        }

        public ASHeadSpaceCompiler()
        {
            InitCompiler();
        }
        /// <summary>
        /// Resets all per-compilation state: the debug info, the procedure addresses, a fresh
        /// stream with its builder, and the label stack. Both Compile overloads call this first, so
        /// any earlier output is discarded.
        /// </summary>
        protected void InitCompiler()
        {
            DebugInfo = new DebugInfoEx();
            ProcAdresses = new Dictionary<Procedure, ushort>();
            Stream = new MemoryStream();
            CommandBuilder = new ASParofazCommandBuilder(Stream);
            Stack = new Stack<ushort>();
        }

        /// <summary>
        /// Sorts the procedure starts by address and returns the last one at or below addr.
        /// Example: with starts at 100 and 200, addr 150 gives the first, addr 250 the second and
        /// addr 50 gives Unknown.
        /// </summary>
        public Procedure GetCurrentProcedure(ushort addr)
        {
            var procedures = ProcAdresses.OrderBy(a => a.Value).ToList();
            Procedure result = Procedure.Unknown;
            foreach (var item in procedures)
            {
                if (addr >= item.Value)
                    result = item.Key;
                if (addr < item.Value)
                    return result;
            }
            return result;
        }

        /// <summary>
        /// Opens a counted loop. It loads count into reg and records the address of the Push that
        /// follows, so each pass re-pushes the counter and the loop body can read it with Peek.
        /// That address is returned and also pushed on Stack for EndCycle.
        /// </summary>
        public ushort Cycle(int count, Reg reg)
        {
            CommandBuilder.Mov(reg, count);
            var result = Position;
            CommandBuilder.Push(reg);
            Stack.Push(result);
            return result;
        }

        /// <summary>
        /// Closes the innermost Cycle. It pops the runtime counter into reg, decrements it and
        /// jumps back to the loop's Push while the result is greater than zero. A count of 3 runs
        /// the body with 3, 2 and 1; a count of 0 still runs the body once, because the test comes
        /// after the body.
        /// </summary>
        public void EndCycle(Reg reg)
        {
            var start = Stack.Pop();
            CommandBuilder.Pop(reg);
            CommandBuilder.Sub(reg, 1);
            CommandBuilder.JmpCondition(JmpEnum.JG, start);
        }

        public void StoreLabel()
        {
            Stack.Push(Position);
        }

        public ushort RestoreLabel()
        {
            return Stack.Pop();
        }

        /// <summary>
        /// Address of the 2-byte jump target at the end of the instruction just emitted, to be
        /// patched by RefreshPlace once the destination is known.
        /// </summary>
        protected ushort StoreJmpPlace()
        {
            return (ushort)(Position - 2);
        }

        /// <summary>
        /// Address four bytes before the end of the instruction just emitted. It marks where a
        /// procedure address that does not exist yet is later patched in.
        /// </summary>
        private ushort StoreProcPlace()
        {
            return (ushort)(Position - 4);
        }

        public byte[] Array
        {
            get { return Stream.ToArray(); }
        }

        /// <summary>
        /// Forward patch: writes the current end-of-code address as a ushort at place, then seeks
        /// back to the end so emission continues after the existing code. Example: a JLE emitted
        /// with target 0 whose operand sits at 120, patched when Position is 140, now jumps to 140.
        /// </summary>
        protected void RefreshPlace(ushort place)
        {
            var pos = (ushort)Stream.Position;
            Stream.Seek(place, SeekOrigin.Begin);
            Stream.WriteUShort(pos);
            Stream.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// Emits the record decoder. It expects a 1-based vial index in Ax and reads the record at
        /// Bp = (Ax - 1) * 8 + BaseDataAdress + 1; for Ax = 3 that is BaseDataAdress + 17. Ax is
        /// left unchanged and copied to Ex, and Bp is left pointing at the record's second word,
        /// which MovFreeVialToVialInfo relies on.
        /// </summary>
        private ushort WriteGetVialInfoProc()
        {
            GetVialInfoProc = Position;
            // в AX хранится номер виалы, результат помещаетсяв AX-весь пакед, BX-номер сепы,CX-номер инкубатора,DX - номер виалы
            CommandBuilder.Mov(Reg.Ex, Reg.Ax);
            // R7 and R8 hold the masks for the 16-bit and 2-bit fields extracted below.
            CommandBuilder.Mov(Reg.R7, 0xFFFF);
            CommandBuilder.Mov(Reg.R8, 3);
            CommandBuilder.Mov(Reg.Bp, Reg.Ax);
            CommandBuilder.Sub(Reg.Bp, 1);
            CommandBuilder.Mul(Reg.Bp, 8);
            CommandBuilder.Add(Reg.Bp, BaseDataAdress + 1);
            // The first word holds InitMemory's incubation value in its high half and AnalyseTime
            // in its low half.
            CommandBuilder.Get();
            CommandBuilder.Mov(Reg.R1, Reg.Rx);
            CommandBuilder.Add(Reg.Bp, 4);
            // The second word is kept whole in Dx and split below into the fields InitMemory
            // packed.
            CommandBuilder.Get();
            CommandBuilder.Mov(Reg.Dx, Reg.Rx);
            // записываем в R2 сканируемое время
            CommandBuilder.Mov(Reg.R2, Reg.Rx);
            CommandBuilder.Shr(Reg.R2, 16);
            CommandBuilder.And(Reg.R2, Reg.R7);
            // записываем в R3 номер виалы
            CommandBuilder.Mov(Reg.R3, Reg.Rx);
            CommandBuilder.Shr(Reg.R3, 8);
            CommandBuilder.And(Reg.R3, 0xFF);
            // записываем в R4 номер испарителя
            CommandBuilder.Mov(Reg.R4, Reg.Rx);
            CommandBuilder.Shr(Reg.R4, 6);
            CommandBuilder.And(Reg.R4, Reg.R8);
            // записываем в R5 начальный канал
            CommandBuilder.Mov(Reg.R5, Reg.Rx);
            CommandBuilder.Shr(Reg.R5, 4);
            CommandBuilder.And(Reg.R5, Reg.R8);
            // записываем в R6 количество каналов
            CommandBuilder.Mov(Reg.R6, Reg.Rx);
            // InitMemory leaves these low 4 bits at 0. At run time they are filled by the OR in
            // MovFreeVialToVialInfo.
            CommandBuilder.And(Reg.R6, 15);

            // записываем запрошенное время в Rx
            CommandBuilder.Mov(Reg.Rx, Reg.R1);
            CommandBuilder.Shr(Reg.Rx, 16);
            CommandBuilder.And(Reg.Rx, Reg.R7);
            // записываем время задержки в R1
            CommandBuilder.And(Reg.R1, Reg.R7);
            CommandBuilder.Ret();
            return GetVialInfoProc;
        }

        /// <summary>
        /// Written after MovIncubatorToEvaporator, it first patches that procedure's placeholder
        /// with its own start address so the timer set there can call it. Ax packs R3 into bits
        /// 8-15 and R6 into the low bits before MovIncubatorToVial.
        /// </summary>
        private void WriteMovIcubatorToVialProc()
        {
            RefreshPlace(MovIncubatorToVialPlace);
            MovIncubatorToVial = Position;
            CommandBuilder.Call(GetVialInfoProc);
            CommandBuilder.Mov(Reg.Ax, Reg.R3); // виала
            CommandBuilder.Shl(Reg.Ax, 8); // инкубатор = 00
            CommandBuilder.Or(Reg.Ax, Reg.R6); // сепа
            CommandBuilder.MovIncubatorToVial();
            CommandBuilder.Ret();
        }

        /// <summary>
        /// Called from a timer with the vial index in Ax. It reads the record, starts BlowDownTimer
        /// with BlowDownBeforeTime, moves to incubator position R6 and runs blowdown-before. It
        /// then passes that timer's reading to Sleep before the optional analysis start. After
        /// sampling with rinse passes, it moves to evaporator R4, injects, raises the needle and
        /// schedules MovIncubatorToVial for the same vial.
        /// </summary>
        private void WriteMovIncubatorToEvaporatorProc()
        {
            var sampling = _model.Method.Sampling;
            var injection = _model.Method.Injection;
            var syringeParam = _model.Method.SyringeParam;
            MovIncubatorToEvaporator = Position;
            CommandBuilder.Call(GetVialInfoProc);
            CommandBuilder.Mov(Reg.Ax, BlowDownBeforeTime);
            CommandBuilder.StartTimer(BlowDownTimer);
            // определяем дельту
            CommandBuilder.Mov(Reg.Ax, Reg.R6);
            CommandBuilder.MovIncubatorPos();

            WriteBlowdownBefore(_model.Method.BlowdownBefore);
            CommandBuilder.GetTimer(BlowDownTimer);
            CommandBuilder.Mov(Reg.Ax, Reg.Rx);
            CommandBuilder.Sleep();
            StartAnalyse();
            
            CommandBuilder.Mov(Reg.Ax, sampling.VialDepth.ToAsSteps()); // отпускаем иглу в испаритель на дну виалы
            CommandBuilder.Mov(Reg.Bx, sampling.Speed.ToAsSpeed(syringeParam));
            CommandBuilder.MovCarret();
            // When blowdown-before left the piston at a nonzero volume, it is emptied before
            // sampling starts.
            if (_model.Method.BlowdownBefore.Volume.ToSteps(_model.Method.SyringeParam) > 0)
            {
                CommandBuilder.Xor(Reg.Ax, Reg.Ax);
                CommandBuilder.MovPiston();
            }

            // Rinse loop: Cx counts SyringeCount passes of draw then empty, and JG repeats while
            // Cx stays above 0. A count of 2 gives two passes before the real draw.
            if (sampling.SyringeCount.Value > 0)
            {
                CommandBuilder.Mov(Reg.Cx, sampling.SyringeCount.Value);
                var cycleAdress = Position;
                WriteSampling(sampling, syringeParam);
                CommandBuilder.Xor(Reg.Ax, Reg.Ax);
                CommandBuilder.MovPiston();
                CommandBuilder.Sub(Reg.Cx, 1);
                CommandBuilder.JmpCondition(JmpEnum.JG, cycleAdress);
            }
            WriteSampling(sampling, syringeParam);// делаем забор пробы
            CommandBuilder.Sub(Reg.Ax, 32759);
            CommandBuilder.MovCarret(); // поднимаем каретку с иглой
            CommandBuilder.Mov(Reg.Ax, Reg.R4); // определяем испаритель
            CommandBuilder.MovEvaporatorPos(); // и перемещаемся к нему
            CommandBuilder.SendToPlugin();
            CommandBuilder.Mov(Reg.Ax, injection.EvaporatorDepth.ToAsSteps());
            CommandBuilder.Mov(Reg.Bx, injection.Speed.ToAsSpeed(syringeParam));
            CommandBuilder.MovCarret(); // опускаем каретку в испаритель
            {
                var waitTimeBefore = injection.WarmTimeBefore.Value.Sec2ASTime();
                if (waitTimeBefore > 0)
                    CommandBuilder.Sleep(waitTimeBefore);
            }
            CommandBuilder.Xor(Reg.Ax, Reg.Ax);
            CommandBuilder.Mov(Reg.Bx, injection.Speed.ToAsSpeed(syringeParam));
            CommandBuilder.MovPiston();// выпрыскиваем весь образец в испаритель
            {
                var waitTimeAfter = injection.WarmTimeAfter.Sec2ASTime();
                if (waitTimeAfter > 0)
                    CommandBuilder.Sleep(waitTimeAfter);
            }
            CommandBuilder.Mov(Reg.Ax, -1);
            CommandBuilder.Mov(Reg.Bx, injection.Speed.ToAsSpeed(syringeParam));
            CommandBuilder.MovCarret(); // поднимаем иголку
            // Timer payload: the vial index in the high half and MovIncubatorToVial in the low
            // half. That address is still 0 at this point and is patched by
            // WriteMovIcubatorToVialProc through MovIncubatorToVialPlace.
            CommandBuilder.Mov(Reg.Bx, Reg.Ex); // записываем в BX номер таймера
            CommandBuilder.Shl(Reg.Bx, 16);
            CommandBuilder.Or(Reg.Bx, MovIncubatorToVial);
            MovIncubatorToVialPlace = StoreProcPlace();
            CommandBuilder.Xor(Reg.Ax, Reg.Ax);
            CommandBuilder.StartTimerEx();

            WriteBlowdownAfter(_model.Method.BlowdownAfter);
            CommandBuilder.Ret();
        }

        /// <summary>
        /// Emits an analysis start that is skipped when the start channel R5 is 0 or less. The JLE
        /// target is patched to just after StartAnalys, and Bx carries the real analyse time from
        /// R2.
        /// </summary>
        private void StartAnalyse()
        {
            CommandBuilder.Mov(Reg.Ax, Reg.R5);
            CommandBuilder.JmpCondition(JmpEnum.JLE, 0);
            var jmpPlace = StoreJmpPlace();
            CommandBuilder.Mov(Reg.Bx, Reg.R2);
            CommandBuilder.StartAnalys();
            RefreshPlace(jmpPlace);
        }

        /// <summary>
        /// Draws the sampling volume, converted to syringe steps, into the piston, and waits
        /// PistonLatency when it is positive. Ax still holds the volume in steps afterwards, and
        /// callers build on it.
        /// </summary>
        private void WriteSampling(Sampling sampling, SyringeParam syringeParam)
        {
            CommandBuilder.Mov(Reg.Ax, sampling.Volume.ToSteps(syringeParam));
            CommandBuilder.MovPiston();
            if (sampling.PistonLatency.Sec2ASTime() > 0)
                CommandBuilder.Sleep((sampling.PistonLatency.Value.Sec2ASTime()));
        }

        /// <summary>
        /// Called from the main loop's timer with the vial index in Ax, which is pushed because Ax
        /// is reused for the packed position. After the vial move, Ax takes Rx, the incubation half
        /// from GetVialInfoProc, as the delay. The popped index then builds a payload that makes
        /// the timer call MovIncubatorToEvaporator.
        /// </summary>
        private void WriteMovVialToIncubatorProc()
        {
            MovVialToIncubator = Position;
            CommandBuilder.Push(Reg.Ax);
            CommandBuilder.Call(GetVialInfoProc);
            CommandBuilder.Mov(Reg.Ax, Reg.R3);
            CommandBuilder.Shl(Reg.Ax, 8);
            CommandBuilder.Or(Reg.Ax, Reg.R6);
            CommandBuilder.MovVialToIncubator();
            CommandBuilder.SendToPlugin();
            CommandBuilder.Mov(Reg.Ax, Reg.Rx);
            CommandBuilder.Pop(Reg.Bx);
            CommandBuilder.Shl(Reg.Bx, 16);
            CommandBuilder.Or(Reg.Bx, MovIncubatorToEvaporator);
            CommandBuilder.StartTimerEx();
            CommandBuilder.Ret();
        }

        /// <summary>
        /// Called from the main loop right after a vial's timer is set. At that point Ax holds the
        /// delay, Dx the incubation value, and R1 and R5 come from the last GetVialInfoProc. It
        /// restarts the timer selected by Bx = R5 at delay + incubation + sampling time + analyse
        /// time, e.g. 200 + 700 + 100 + 600 = 1600.
        /// </summary>
        private void WriteShiftTimerProc()
        {
            ShiftTimer = Position;
            CommandBuilder.Add(Reg.Ax, Reg.Dx);
            CommandBuilder.Add(Reg.Ax, _samplingTime);
            CommandBuilder.Add(Reg.Ax, Reg.R1);
            CommandBuilder.Mov(Reg.Bx, Reg.R5);
            CommandBuilder.StartTimer();
            CommandBuilder.Ret();
        }

        private void WriteMovVialToEvaporatorProc()
        {
            var sampling = _model.Method.Sampling;
            var injection = _model.Method.Injection;
            var syringeParam = _model.Method.SyringeParam;
            MovIncubatorToEvaporator = Position;
            WriteBlowdownBefore(_model.Method.BlowdownBefore);

            MovVialToEvaporator = Position;
            // определяем номер виалы
            CommandBuilder.Call(GetVialInfoProc);
            CommandBuilder.Mov(Reg.Ax, Reg.R3);
            CommandBuilder.MovVialPos();
            // определяем дельту
            CommandBuilder.Xor(Reg.Ax, Reg.Ax);
            CommandBuilder.Mov(Reg.Bx, sampling.Speed.ToAsSpeed(syringeParam));
            CommandBuilder.MovCarret(); // опускаем иглу в виалу

            if (sampling.SyringeCount.Value > 0)
            {
                CommandBuilder.Mov(Reg.Cx, sampling.SyringeCount.Value);
                var cycleAdress = Position;
                WriteSampling(sampling, syringeParam);
                CommandBuilder.Xor(Reg.Ax, Reg.Ax);
                CommandBuilder.MovPiston();
                CommandBuilder.Sub(Reg.Cx, 1);
                CommandBuilder.JmpCondition(JmpEnum.JG, cycleAdress);
            }
            
            WriteSampling(sampling, syringeParam);// делаем забор пробы
            CommandBuilder.Sub(Reg.Ax, 32759);
            CommandBuilder.MovCarret();
            CommandBuilder.Mov(Reg.Ax, Reg.R4); // определяем испаритель
            CommandBuilder.MovEvaporatorPos(); // и перемещаемся к нему
            CommandBuilder.SendToPlugin();
            // поднимаем каретку c иглой
            CommandBuilder.Xor(Reg.Ax, Reg.Ax);
            CommandBuilder.MovCarret();
            {// опускаем каретку в испаритель
                var waitTimeBefore = injection.WarmTimeBefore.Sec2ASTime();
                if (waitTimeBefore > 0)
                    CommandBuilder.Sleep(waitTimeBefore);
            }
            // выпрыскиваем весь образец в испаритель
            CommandBuilder.Xor(Reg.Ax, Reg.Ax);
            CommandBuilder.MovPiston();
            CommandBuilder.Mov(Reg.Ax, Reg.R5);
            CommandBuilder.JmpCondition(JmpEnum.JLE, 0);
            var jmpPlace = StoreJmpPlace();
            CommandBuilder.Mov(Reg.Bx, Reg.R2);
            CommandBuilder.StartAnalys();
            RefreshPlace(jmpPlace);
            {
                // поднимаем иглу
                var waitTimeAfter = injection.WarmTimeAfter.Sec2ASTime();
                if (waitTimeAfter > 0)
                    CommandBuilder.Sleep(waitTimeAfter);
            }
            CommandBuilder.Mov(Reg.Ax, -1);
            CommandBuilder.MovCarret(); // циклим доступ к виалам иглы
            WriteBlowdownAfter(_model.Method.BlowdownAfter);
            CommandBuilder.Ret();
        }

        /// <summary>
        /// Rx holds the GetFreeVial result and is saved across the call. After GetVialInfoProc, the
        /// result is ORed into the record's second word in Dx and written with Set while Bp still
        /// points at that word.
        /// </summary>
        private void MovFreeVialToVialInfo()
        {
            // Результат находится в Rx
            CommandBuilder.Push(Reg.Rx);
            CommandBuilder.Call(GetVialInfoProc);
            CommandBuilder.Pop(Reg.R9);
            CommandBuilder.Or(Reg.Dx, Reg.R9);
            CommandBuilder.Set(Reg.Dx);
        }

        /// <summary>
        /// The shaker gets TimeOn in Ax's high half, TimeOff in the low half and the frequency in
        /// Bx, or Bx = 0 when disabled. Both branches leave Bx at 0, so the temperature writes use
        /// Bx 0, 1 and 10 for syringe, thermostat and needle.
        /// </summary>
        protected void SetupConfig(ASHSMethod method)
        {
            if (method.Shaker.IsEnabled)
            {
                CommandBuilder.Mov(Reg.Ax, ((int)method.Shaker.TimeOn.Value << 16) | (int)method.Shaker.TimeOff.Value);
                CommandBuilder.Mov(Reg.Bx, (int)method.Shaker.Frequency.Value);
                CommandBuilder.Shaker();
                CommandBuilder.Xor(Reg.Bx, Reg.Bx);
            }
            else
            {
                CommandBuilder.Xor(Reg.Bx, Reg.Bx);
                CommandBuilder.Shaker();
            }
            CommandBuilder.Mov(Reg.Ax, method.Temperatures.SyringeTemp.ToAsTemperature());
            CommandBuilder.SetTemp();
            CommandBuilder.Add(Reg.Bx, 1);
            CommandBuilder.Mov(Reg.Ax, method.Temperatures.ThermostatTemp.ToAsTemperature());
            CommandBuilder.SetTemp();
            CommandBuilder.Mov(Reg.Bx, 10);
            CommandBuilder.Mov(Reg.Ax, method.Temperatures.NeedleTemp.ToAsTemperature());
            CommandBuilder.SetTemp();
        }

        /// <summary>
        /// Builds a standalone program that only sets the three temperatures, using the same Bx
        /// indices as SetupConfig. If any value is NaN it returns false before InitCompiler, so the
        /// previous output stays as it was.
        /// </summary>
        public bool Compile(double thermostatTemp, double syringeTemp, double needleTemp)
        {
            if (Double.IsNaN(thermostatTemp) || Double.IsNaN(syringeTemp) || Double.IsNaN(needleTemp))
                return false;
            InitCompiler();
            CommandBuilder.Nop();
            
            CommandBuilder.Xor(Reg.Bx, Reg.Bx);
            CommandBuilder.Mov(Reg.Ax, syringeTemp.ToAsTemperature());
            CommandBuilder.SetTemp();
            CommandBuilder.Add(Reg.Bx, 1);
            CommandBuilder.Mov(Reg.Ax, thermostatTemp.ToAsTemperature());
            CommandBuilder.SetTemp();
            CommandBuilder.Mov(Reg.Bx, 10);
            CommandBuilder.Mov(Reg.Ax, needleTemp.ToAsTemperature());
            CommandBuilder.SetTemp();
            CommandBuilder.Ret();
            return true;
        }

        public void CompileToClipboard(ASModel model)
        {
            Compile(model);
            CopyProgToClipboard();
        }

        /// <summary>
        /// Writes the debug info, the delimiter, then each byte as lowercase hex followed by a
        /// comma, and drops the final character to remove the trailing comma. The WPF Clipboard
        /// must be used from an STA thread.
        /// </summary>
        public void CopyProgToClipboard()
        {
            var sb = new StringBuilder();
            DebugInfo.SaveTo(sb);
            sb.AppendLine(Delimiter);
            foreach (var b in Array)
            {
                sb.Append(string.Format("{0:x},", b));
            }
            System.Windows.Clipboard.SetText(sb.ToString(0, sb.Length - 1));
        }

        /// <summary>
        /// MovIncubatorToEvaporator must be written before MovIncubatorToVial, which patches into
        /// it, and before MovVialToIncubator, which embeds its address.
        /// </summary>
        public void Compile(ASModel model)
        {
            // Read before InitCompiler because ShiftTimer and Main embed it as a constant.
            _samplingTime = model.Method.GetSamplingTime();
            InitCompiler();
            // Must be set before InitMemory and the procedure writers, which read the method
            // through BlowDownBeforeTime and _model.
            _model = model;
            // Placeholder jump over the data table and the procedures; RefreshPlace below patches
            // it to Main.
            CommandBuilder.Jmp(0);
            var secondProcStart = StoreJmpPlace();
            InitMemory(ModelCommon.PreCompile(model.Vials));
            BaseProcAddres = WriteGetVialInfoProc();
            DebugInfo[BaseProcAddres] = "GetVialInfo";
            WriteMovIncubatorToEvaporatorProc();
            WriteMovIcubatorToVialProc();
            WriteMovVialToIncubatorProc();
            WriteShiftTimerProc();

            #region Main
            RefreshPlace(secondProcStart);
            DebugInfo[GetVialInfoProc] = "GetVialInfoProc";
            DebugInfo[MovIncubatorToVial] = "MovIncubatorToVial";
            DebugInfo[MovIncubatorToEvaporator] = "MovIncubatorToEvaporator";
            DebugInfo[MovVialToIncubator] = "MovVialToIncubator";
            DebugInfo[ShiftTimer] = "ShiftTimer";
            DebugInfo[Position] = "Main";
            ProcAdresses.Add(Procedure.MovIncubatorToEvaporator, MovIncubatorToEvaporator);
            ProcAdresses.Add(Procedure.MovVialToIncubator, MovVialToIncubator);
            SetupConfig(model.Method);
            // Runs StartTimer with Ax = 0 for Bx = 4, 3, 2 and 1 before the per-channel start
            // delays are applied to timers 2 and 3.
            CommandBuilder.Xor(Reg.Ax, Reg.Ax);
            CommandBuilder.Mov(Reg.Bx, 4);
            StoreLabel();
            CommandBuilder.StartTimer();
            CommandBuilder.Sub(Reg.Bx, 1);
            CommandBuilder.JmpCondition(JmpEnum.JG, RestoreLabel());

            for (int i = 2; i < 4; i++)
            {
                CommandBuilder.Mov(Reg.Ax, _model.ChannelStartDelay[i]);
                CommandBuilder.StartTimer((byte)i);
            }
                // Ax counts down from Vials.Count. Because InitMemory stores the records in
                // reverse, Ax = Count reads vialSequences[0], so the vials start in list order.
                Cycle(model.Vials.Count, Reg.Ax);
                var main = Position;
                // а каждой итерации проверяем состояние таймера, при незавершенности ждем, если достигнут сообщает 
                CommandBuilder.GetTimerEx();
                CommandBuilder.JmpCondition(JmpEnum.JE, 0); // если происходят какие-то события метод не выполнится, а цикл зациклится
                secondProcStart = StoreJmpPlace();
                CommandBuilder.Mov(Reg.Ax, Reg.Rx);
                // посылаем сообщение в клиент
                CommandBuilder.Shr(Reg.Ax, 16);
                CommandBuilder.And(Reg.Rx, 0xFFFF);
                CommandBuilder.Call(Reg.Rx);
                CommandBuilder.Peek(Reg.Ax);
                CommandBuilder.Jmp(main); // иначе повторяем состояние таймера, пока он не сработает 
                RefreshPlace(secondProcStart);

                CommandBuilder.GetFreeVial();
                // When JE holds after GetFreeVial, control returns to event polling without
                // advancing the vial counter.
                CommandBuilder.JmpCondition(JmpEnum.JE, main);
                MovFreeVialToVialInfo();


                // The delay is the start channel's timer reading minus the sampling time minus the
                // incubation value, clamped at 0 by the JGE skip. For example, 1000 - 100 - 700 =
                // 200, while a reading of 500 gives -300 and becomes 0.
                CommandBuilder.Mov(Reg.Dx, Reg.Rx);
                CommandBuilder.Mov(Reg.Bx, Reg.R5);
                CommandBuilder.GetTimer();
                CommandBuilder.Sub(Reg.Rx, _samplingTime);
                CommandBuilder.Sub(Reg.Rx, Reg.Dx);

                CommandBuilder.JmpCondition(JmpEnum.JGE, 0);
                secondProcStart = StoreJmpPlace();
                CommandBuilder.Xor(Reg.Rx, Reg.Rx);
                RefreshPlace(secondProcStart);

                // The payload for MovVialToIncubator uses the loop counter as the vial index.
                // ShiftTimer then moves the channel timer forward for the next vial.
                CommandBuilder.Peek(Reg.Bx);
                CommandBuilder.Shl(Reg.Bx, 16);
                CommandBuilder.Or(Reg.Bx, MovVialToIncubator);
                CommandBuilder.Mov(Reg.Ax, Reg.Rx);
                
                CommandBuilder.StartTimerEx();
                CommandBuilder.Call(ShiftTimer);
                EndCycle(Reg.Ax);


                // Все задали, нужно дождаться завершения всех событий
                // проверяем таймер, а вдруг нету виалы в которую надо помещать, ее можно сбросить, но временно ждем
                // коунты никогда не изменяются, достаточно проверить что уаказатель в начале
                main = Position;
                // Once all vials are scheduled, this keeps dispatching timer events while
                // GetCountTimerEx reports more than 0, spinning on GetTimerEx between events, and
                // reaches Ret once the count is 0 or below.
                CommandBuilder.GetCountTimerEx();
                CommandBuilder.JmpCondition(JmpEnum.JLE, 0); // если происходят какие-то события метод не выполнится, а цикл зациклится
                secondProcStart = StoreJmpPlace();
                // если еще ждем в таймере то ждем
                var waitingTimer = Position;
                CommandBuilder.GetTimerEx();
                CommandBuilder.JmpCondition(JmpEnum.JE, waitingTimer); // если происходят какие-то события метод не выполнится, а цикл зациклится
                // иначе посылаем сообщение в клиент
                CommandBuilder.Mov(Reg.Ax, Reg.Rx);
                CommandBuilder.Shr(Reg.Ax, 16);
                CommandBuilder.And(Reg.Rx, 0xFFFF);
                CommandBuilder.Call(Reg.Rx);
                CommandBuilder.Jmp(main); // и повторяем состояние таймера, пока иголка обрабатывает последнюю виалу
                RefreshPlace(secondProcStart);
                CommandBuilder.Ret();
            #endregion
        }

        /// <summary>
        /// One count byte, then one 8-byte record per vial in reverse list order. The second word
        /// holds RealAnalyseTime in the high half, the vial number in bits 8-15, the evaporator in
        /// bits 6-7 and the start channel in bits 4-5.
        /// </summary>
        private void InitMemory(IList<PreCompiledVial> vialSequences)
        {
            BaseDataAdress = (ushort)Stream.Position;
            Stream.WriteByte((byte)vialSequences.Count);
            DebugInfo.Vials.Clear();
            for (int i = vialSequences.Count - 1; i >= 0; i--)
            {
                var item = vialSequences[i];
                DebugInfo.Vials.Add((int)item.VialNumber);
                // For example, 1000 - 300 stores 700; an incubation time below BlowDownBeforeTime
                // stores 0.
                var inc = item.IncubationTime - BlowDownBeforeTime;
                if (inc < 0)
                    inc = 0;
                uint v1 = (uint)(inc << 16 
                                 | (item.AnalyseTime & 0xFFFF));
                uint v2 = (uint)(item.RealAnalyseTime << 16)
                                    | ((uint)item.VialNumber << 8)
                                    | ((uint)item.EvaporatorNumber << 6)
                                    | ((uint)item.ChannelStart << 4);
                Stream.WriteUInt(v1);
                Stream.WriteUInt(v2);
            }
        }
    }
}
