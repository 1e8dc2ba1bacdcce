/*
 * Compiles an ASModel into a program for the instruction set that the command builder emits.
 * InitMemory writes one packed 32-bit word per timeline event, WriteGetEventInfo and
 * WriteSamplingProc emit two subroutines, and the main section runs once per event word. Each pass
 * unpacks the next word, branches on the event type, then waits out the event's delta time with a
 * timer. GetEventInfo hands its results to the rest of the program through registers R1 to R5 and
 * Rx, and R7 points at the next word. The word layout in InitMemory and the decoding in
 * GetEventInfo must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class ASHSCompiler : ASHeadSpaceCompiler
    {
        public static bool IsSendEvent(RangeType type)
        {
            // StoreEvent uses this to emit a SendToPlugin at the start of the sampling and
            // injection blocks only.
            return type == RangeType.INJECTION || type == RangeType.SAMPLING;
        }

        public ASHSCompiler()
        {
        }

        /// <summary>
        /// Start addresses of the two subroutines. They are recorded when each subroutine is
        /// written, and the main section calls them by these addresses.
        /// </summary>
        public ushort GetEventInfoProc { get; private set;}
        public ushort SamplingProc { get; private set;}

        /// <summary>
        /// Short alias for CommandBuilder, so that each emission line reads like one instruction.
        /// </summary>
        protected ASParofazCommandBuilder _ => CommandBuilder;

        public void CompileToClipboardEx(ASModel model)
        {
            CompileEx(model);
            CopyProgToClipboard();
        }

        public void CompileEx(ASModel model)
        {
            // Without a timeline it returns before InitCompiler, so nothing from the previous
            // compile is reset or overwritten.
            if (model.TimeLine == null)
                return;
            var jmpListForArticles = new List<ushort>();
            var method = model.Method;
            var timeLine = model.TimeLine;

            // Piston speed used by the two carriage blocks below, derived from the sampling speed
            // and the syringe parameters.
            var injectTime = ModelCommon.ToAsSpeed(method.Sampling.Speed, method.SyringeParam);
            _samplingTime = method.GetSamplingTime();
            InitCompiler();
            _model = model;
            // A placeholder jump at address 0. The data table and both subroutines are written
            // after it, and RefreshPlace is called with its place once Main's position is reached,
            // so execution skips them.
            CommandBuilder.Jmp(0);
            var tmpPlace = StoreJmpPlace();
            // The count returned here is the number of event words written, not the number of
            // vials, and it becomes the repeat count of the main cycle.
            var vialsCount = InitMemory(model.Vials, timeLine);
            BaseProcAddres = WriteGetEventInfo();
            WriteSamplingProc(method);
            DebugInfo[GetEventInfoProc] = "GetEventInfo";
            DebugInfo[SamplingProc] = nameof(SamplingProc);
            DebugInfo[Position] = "Main";
            RefreshPlace(tmpPlace);
            ushort mainPos = Position;

            SetupConfig(model.Method);

            // R7 is the read pointer into the event table and GetEventInfo advances it by 4 on
            // each call. R6 is set to -1 for the sampling subroutine. Re-running Main resets both,
            // which is what lets InfiniteCompile replay the table from its first word.
            _.Mov(Reg.R7, BaseDataAdress);
            _.Mov(Reg.R6, -1);
            _.Mov(Reg.Bp, BaseDataAdress);
            // Together with EndCycle(Reg.Ax) further down, this brackets the per-event body with
            // the event count.
            Cycle(vialsCount, Reg.Ax);
            // R8 is the code sent with SendToPlugin in sleep mode (1, 2, 3). It is zeroed after
            // each send, so the sends from StoreEvent go out with R8 equal to 0.
            if (model.IsSleepCompile)
                _.Xor(Reg.R8, Reg.R8);
            _.Call(GetEventInfoProc);
            // GetEventInfo leaves the event's delta time in Rx, and it is moved to Ax before
            // StartTimer.
            _.Mov(Reg.Ax, Reg.Rx);
            _.StartTimer();
            if (model.IsSleepCompile)
            {
                _.Mov(Reg.R8, 1);
                _.SendToPlugin();
                _.Xor(Reg.R8, Reg.R8);
            }
            // R5 holds the event type (0..7). Each block jumps past itself while the value is still positive,
            // then 1 is subtracted for the next, so type 0 runs the first block, type 1 the
            // second, and so on. A type above 4 runs no block.
            _.Mov(Reg.Ax, Reg.R5);
            _.JmpCondition(JmpEnum.JG);
            tmpPlace = StoreJmpPlace();
            StoreEvent(RangeType.LEFT_CARRET);
            // Type 0 enters here with Ax = 0. Subtracting 1 gives -1 for the piston move at
            // injectTime speed, and adding 2 then gives 1 for Valve.
            _.Sub(Reg.Ax, 1);
            _.Mov(Reg.Bx, injectTime);
            _.MovPiston();
            _.Add(Reg.Ax, 2);
            _.Valve();
            _.Jmp(0);
            // The end jump of each block is collected and patched after the last block, so every
            // block continues at the wait section.
            jmpListForArticles.Add(StoreJmpPlace());
            RefreshPlace(tmpPlace);
            _.Sub(Reg.Ax, 1);
            _.JmpCondition(JmpEnum.JG);
            tmpPlace = StoreJmpPlace();
            // Entered with Ax = 0 after the subtraction, so both Valve and the piston move get 0.
            StoreEvent(RangeType.RIGHT_CARRET);
            _.Valve();
            _.Mov(Reg.Bx, injectTime);
            _.MovPiston();
            _.Jmp(0);
            jmpListForArticles.Add(StoreJmpPlace());
            RefreshPlace(tmpPlace);
            _.Sub(Reg.Ax, 1);
            _.JmpCondition(JmpEnum.JG);
            tmpPlace = StoreJmpPlace();
            StoreEvent(RangeType.SAMPLING);
            _.Call(SamplingProc);
            _.Jmp(0);
            jmpListForArticles.Add(StoreJmpPlace());
            RefreshPlace(tmpPlace);
            _.Sub(Reg.Ax, 1);
            _.JmpCondition(JmpEnum.JG);
            tmpPlace = StoreJmpPlace();
            // Ax = (R1 << 8) | R4, which puts the vial number in the high byte and the decoded
            // incubator value in the low byte. For example, vial 3 with R4 = 2 gives 0x0302. The
            // retract block below builds the same value.
            StoreEvent(RangeType.INJECTION);
            _.Mov(Reg.Ax, Reg.R1);
            _.Shl(Reg.Ax, 8);
            _.Or(Reg.Ax, Reg.R4);
            _.MovVialToIncubator();
            _.Jmp(0);
            jmpListForArticles.Add(StoreJmpPlace());
            RefreshPlace(tmpPlace);
            _.Sub(Reg.Ax, 1);
            _.JmpCondition(JmpEnum.JG);
            tmpPlace = StoreJmpPlace();
            StoreEvent(RangeType.RETRACT);
            _.Mov(Reg.Ax, Reg.R1);
            _.Shl(Reg.Ax, 8);
            _.Or(Reg.Ax, Reg.R4);
            _.MovIncubatorToVial();
            _.Jmp(0);
            jmpListForArticles.Add(StoreJmpPlace());
            RefreshPlace(tmpPlace);

            // The end jumps of all blocks land here, after the last block and before the wait.
            foreach (var jmp in jmpListForArticles)
                RefreshPlace(jmp);

            // Sleep mode reads the timer, sleeps for the value left in Rx, and reports codes 2 and
            // 3 around the sleep. Otherwise the code polls GetTimer and jumps back to it while the
            // JG condition holds.
            if (model.IsSleepCompile)
            {
                _.GetTimer();
                _.Mov(Reg.R8, 2);
                _.SendToPlugin();
                _.Xor(Reg.R8, Reg.R8);
                _.Mov(Reg.Ax, Reg.Rx);
                _.Sleep();
                _.Mov(Reg.R8, 3);
                _.SendToPlugin();
                _.Xor(Reg.R8, Reg.R8);
            }
            else
            {
                tmpPlace = Position;
                _.GetTimer();
                _.JmpCondition(JmpEnum.JG, tmpPlace);
            }

            EndCycle(Reg.Ax);

            // Clears every register listed and jumps back to Main, which reloads R7, R6 and Bp, so
            // the whole table runs again. The Ret after it is reached only when InfiniteCompile is
            // off.
            if (model.InfiniteCompile)
            {
                _.Xor(Reg.Ax, Reg.Ax);
                _.Xor(Reg.Bx, Reg.Bx);
                _.Xor(Reg.Dx, Reg.Dx);
                _.Xor(Reg.Cx, Reg.Cx);
                _.Xor(Reg.Ex, Reg.Ex);
                _.Xor(Reg.R1, Reg.R1);
                _.Xor(Reg.R2, Reg.R2);
                _.Xor(Reg.R3, Reg.R3);
                _.Xor(Reg.R4, Reg.R4);
                _.Xor(Reg.R5, Reg.R5);
                _.Xor(Reg.R6, Reg.R6);
                _.Xor(Reg.R7, Reg.R7);
                _.Xor(Reg.R8, Reg.R8);
                _.Xor(Reg.R9, Reg.R9);
                _.Jmp(mainPos);
            }
            _.Ret();
        }

        /// <summary>
        /// Emits the sampling subroutine and returns its address. It reads R4 (incubator), R3
        /// (evaporator), R2 (channel) and R6 from the caller. Dx is loaded with the piston latency
        /// only when that latency is positive, and each sleep on Dx is guarded by the same test.
        /// </summary>
        ushort WriteSamplingProc(ASHSMethod method)
        {
            SamplingProc = Position;
            var sampling = method.Sampling;
            var blowdownBefore = method.BlowdownBefore;
            var blowdownAfter = method.BlowdownAfter;
            var injection = method.Injection;
            var syringeParam = method.SyringeParam;
            var blowdownBeforeVolume = ModelCommon.ToSteps(blowdownBefore.Volume, method.SyringeParam);
            var samplingSpeed = ModelCommon.ToAsSpeed(sampling.Speed, method.SyringeParam);
            var pistonLatency = ModelCommon.Sec2ASTime(sampling.PistonLatency.Value);
            if (pistonLatency > 0)
                _.Mov(Reg.Dx, pistonLatency);
            _.Mov(Reg.Bx, samplingSpeed);
            _.Mov(Reg.Ax, Reg.R4);
            _.MovIncubatorPos();
            // The pre-blowdown sets the valve to 0 and moves the piston to the blowdown volume.
            // When that volume is 0, Ax stays 0 from the Xor.
            if (blowdownBefore.IsEnabled)
            {
                _.Xor(Reg.Ax, Reg.Ax);
                _.Valve();
                if (blowdownBeforeVolume > 0)
                    _.Mov(Reg.Ax, blowdownBeforeVolume);
                _.MovPiston();
            }
            _.Mov(Reg.Ax, ModelCommon.ToAsSteps(sampling.VialDepth));
            _.MovCarret();
            // If blowdown volume was drawn, the piston is pushed back to 0 once the carriage is at
            // vial depth.
            if (blowdownBeforeVolume > 0)
            {
                _.Xor(Reg.Ax, Reg.Ax);
                _.MovPiston();
                if (pistonLatency > 0)
                {
                    _.Mov(Reg.Ax, Reg.Dx);
                    _.Sleep();
                }
            }
            // Each repeat draws the sample volume and pushes it back to 0. The single
            // WriteSampling after the cycle draws the volume that is kept.
            var samplingCount = sampling.SyringeCount.Value;
            if (samplingCount > 0)
            {
                Cycle(samplingCount, Reg.Cx);
                WriteSampling(sampling, syringeParam);
                _.Xor(Reg.Ax, Reg.Ax);
                _.MovPiston();
                if (pistonLatency > 0)
                {
                    _.Mov(Reg.Ax, Reg.Dx);
                    _.Sleep();
                }
                EndCycle(Reg.Cx);
            }
            WriteSampling(sampling, syringeParam);
            _.Xor(Reg.Ax, Reg.R6);
            _.MovCarret();
            _.Mov(Reg.Ax, Reg.R3);
            _.MovEvaporatorPos();
            // StartAnalys is skipped when the channel value in R2 is 0 or less. It is never
            // negative here, because InitMemory keeps only 2 bits of ChannelStart.
            _.Mov(Reg.Ax, Reg.R2);
            _.JmpCondition(JmpEnum.JLE);
            var tempPlace = StoreJmpPlace();
            _.StartAnalys();
            RefreshPlace(tempPlace);



            // The carriage moves to evaporator depth at injection speed, and the piston is emptied
            // to 0 between the optional warm-up sleeps.
            _.Mov(Reg.Ax, ModelCommon.ToAsSteps(injection.EvaporatorDepth));
            _.Mov(Reg.Bx, ModelCommon.ToAsSpeed(injection.Speed, syringeParam));
            _.MovCarret();

            var timeBefore = ModelCommon.Sec2ASTime(injection.WarmTimeBefore.Value);
            if (timeBefore>0) _.Sleep(timeBefore);
            _.Xor(Reg.Ax, Reg.Ax);
            _.Mov(Reg.Bx, ModelCommon.ToAsSpeed(injection.Speed, syringeParam));
            _.MovPiston();

            var timeAfter = ModelCommon.Sec2ASTime(injection.WarmTimeAfter);
            if (timeAfter > 0) _.Sleep(timeAfter);

            _.Xor(Reg.Ax, Reg.R6);
                _.Mov(Reg.Bx, ModelCommon.ToAsSpeed(injection.Speed, syringeParam));
            _.MovCarret();
            // With blowdown after enabled, the piston is moved with the current Ax and Bx, and the
            // valve is then set to 1.
            if (blowdownAfter.IsEnabled)
            {
                _.MovPiston();
                _.Mov(Reg.Ax, 1);
                _.Valve();
            }
            
            _.Ret();
            return SamplingProc;
        }

        /// <summary>
        /// Draws the sample volume, converted to steps, and then sleeps for Dx. This depends on Dx
        /// having been loaded at the start of the sampling subroutine from the same PistonLatency.
        /// </summary>
        private void WriteSampling(Sampling sampling, SyringeParam syringeParam)
        {
            _.Mov(Reg.Ax, ModelCommon.ToSteps(sampling.Volume, syringeParam));
            _.MovPiston();
            if (ModelCommon.Sec2ASTime(sampling.PistonLatency) > 0)
            {
                _.Mov(Reg.Ax, Reg.Dx);
                _.Sleep();
            }
        }

        /// <summary>
        /// Optional formatter for the times in CompiledTimeLine. When it is null, the seconds are
        /// printed as a plain number.
        /// </summary>
        public Func<int, string> ConvertToTime;

        /// <summary>
        /// Text listing built by InitMemory, with one tab-separated line per event word.
        /// </summary>
        public string CompiledTimeLine { get; private set;}

        private string ToTime(int sec)
        {
            if (ConvertToTime == null)
                return sec.ToString();
            return ConvertToTime(sec);
        }

        private string ToString(RangeType type)
        {
            var str = type.ToString();
            // Names shorter than 7 characters get an extra tab so that the listing's columns line
            // up.
            return str.Length < 7 ? $"{str}\t" : str;
        }

        /// <summary>
        /// Writes the event table at the current stream position and records that position as
        /// BaseDataAdress. Ranges of type NONE are dropped. Each word's delta is the gap to the
        /// next range's Min, and it is 0 for the last range.
        /// </summary>
        private int InitMemory(IEnumerable<ASVial> vials, RangeLine<int> timeLine)
        {
            var stringBuilder = new StringBuilder();
            DebugInfo.Vials.Clear();
            foreach (var v in vials)
                DebugInfo.Vials.Add(v.VialNumber);
            var ranges = timeLine.Ranges.Where(range => range.RangeType != RangeType.NONE).ToList();
            BaseDataAdress = (ushort)Stream.Position;
            for (var index = 0; index < ranges.Count; index++)
            {
                var range = ranges[index];
                var vial = range.Vial;
                var deltaTime = index < ranges.Count - 1 ? ranges[index + 1].Min - range.Min : 0;
                stringBuilder.AppendLine(
                    $"{ToTime(range.Min)}\t{ToString(range.RangeType)}\tΔ{ToTime(deltaTime)}\tV={vial.VialNumber}\tI={vial.IncubatorNumber + 1}\tE={vial.EvaporatorNumber}");
                // Negative gaps are clamped only after the listing line is built, so the listing
                // still shows the raw value.
                if (deltaTime < 0)
                    deltaTime = 0;
                // Bits 16-31 hold the delta, bits 10-15 the vial minus 1, bits 8-9 the channel,
                // bits 6-7 the evaporator minus 1, bits 3-5 the incubator and bits 0-2 the type.
                // For example, delta 30, vial 3, channel 1, evaporator 2, incubator 1 and type 2
                // give 0x001E094A. Only the low 16 bits of the delta survive.
                var data = (uint)((deltaTime << 16) | (((vial.VialNumber - 1) & 0x3f) << 10) |
                                  ((vial.ChannelStart & 3) << 8) | (((vial.EvaporatorNumber - 1) & 3) << 6) |
                                  (((vial.IncubatorNumber) & 7) << 3) | ((uint)range.RangeType & 7));
                Stream.WriteUInt(data);
            }
            CompiledTimeLine = stringBuilder.ToString();
            return ranges.Count;
        }

        /// <summary>
        /// Labels the current address with the event name and number in DebugInfo before the
        /// block's instructions are emitted.
        /// </summary>
        private void StoreEvent(RangeType type)
        {
            DebugInfo[Position] = $"{type.ToString()} = {(int)type}";
            if (IsSendEvent(type))
                _.SendToPlugin();
        }

        /// <summary>
        /// Emits the decoder for the word at R7 and advances R7 by 4. Its outputs are R1 = vial, R2
        /// = channel, R3 = evaporator, R4 = incubator + 1, R5 = type and Rx = delta. The word
        /// 0x001E094A, for example, decodes to 3, 1, 2, 2, 2 and 30.
        /// </summary>
        private ushort WriteGetEventInfo()
        {
            GetEventInfoProc = Position;
            _.Mov(Reg.Bp, Reg.R7);
            _.Get();
            _.Add(Reg.R7, 4);

            _.Mov(Reg.R1, Reg.Rx);
            _.Shr(Reg.R1, 10);
            _.And(Reg.R1, 0x3f);
            _.Add(Reg.R1, 1);

            _.Mov(Reg.R2, Reg.Rx);
            _.Shr(Reg.R2, 8);
            _.And(Reg.R2, 3);

            _.Mov(Reg.R3, Reg.Rx);
            _.Shr(Reg.R3, 6);
            _.And(Reg.R3, 3);
            _.Add(Reg.R3, 1);

            _.Mov(Reg.R4, Reg.Rx);
            _.Shr(Reg.R4, 3);
            _.And(Reg.R4, 7);
            _.Add(Reg.R4, 1);

            _.Mov(Reg.R5, Reg.Rx);
            _.And(Reg.R5, 7);

            _.Shr(Reg.Rx, 16);
            _.And(Reg.Rx, 0xffff);
            _.Ret();
            return GetEventInfoProc;
        }
    }
}
