/*
 * Turns sampling, injection and washing stages of an AS3DU run into controller commands through
 * IASCompiler, overriding the AS3D compiler. Special vials (allonge, wash, air gap) get codes just
 * above Config.MaxVialNumber, and the drain list reuses that numbering. Double injections run a
 * first injection, then sample a second vial and inject into a second evaporator. The two
 * controller timers, 0 and 1, are started and later waited on so these steps fit inside the stage
 * delay.
 */
using System;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.AS2M18;
using Welnovel.Periphery.AS3D;
using Welnovel.Periphery.AS2M;

namespace Welnovel.Periphery.AS3DU
{
    public class AS3DUCompiler : AS3DCompiler
    {
        /// <summary>
        /// Возвращает номер виаилы для специальных позиций, таких как мойка, аллонж и т.д
        /// </summary>
        /// <param name="specialVials">Специальная пизиция</param>
        protected override ushort GetVialCode(SpecialVials specialVials)
        {
            var count = Config.MaxVialNumber;

            switch (specialVials)
            {
                case SpecialVials.Allonge: return (ushort)(count + 1);
                case SpecialVials.WashVial1: return (ushort)(count + 2);
                case SpecialVials.WashVial2: return (ushort)(count + 3);
                case SpecialVials.WashVial3: return (ushort)(count + 4);
                case SpecialVials.WashVial4: return (ushort)(count + 5);
                case SpecialVials.AirgapVial: return (ushort)(count + 6);
                default:
                    var ex = new PeripheryException(Welnovel.Periphery.AS2M.Properties.Resources.GetVialCode_UnacceptableVial);
                    ex.Parameters = new string[] { specialVials.ToString() };
                    throw ex;
            }
        }

        /// <summary>
        /// Возвращает каких типов виалы нужно сливать
        /// </summary>
        protected override ushort[] GetSlivVials()
        {
            return new ushort[] { (ushort)(Config.MaxVialNumber + ((AS18Config)Config).CountWashVials + 1) };
        }

        /// <summary>
        /// Отправляет на компиляцию неизвестную виалу (дым/растворитель/ДВ)
        /// </summary>
        protected override void CompileUnknown(IASCompiler compiler,Stage stage,
            int channelStart, ushort sampleVial, ushort sampleVial2, double sampleVolume,ushort evaporatorNumber)
        {
            // The base handling runs first. The exact type is then compared, so subclasses of
            // these stage types take none of the branches below.
            var type = stage.GetType();
            base.CompileUnknown(compiler, stage, channelStart, sampleVial, sampleVial2, sampleVolume, evaporatorNumber);

            if (type == typeof(AS3DUInjection))
            {
                SetCompilerStage(compiler, CompilerStages.Injection);
                CompileAS3DInjection( compiler, (AS3DInjection)stage, channelStart,sampleVolume,evaporatorNumber);
            }
            else if (type == typeof(AS3DUInjectionDouble))
            {
                SetCompilerStage(compiler, CompilerStages.Injection);
                CompileAS3DInjectionDouble(compiler, (AS3DUInjectionDouble)stage, channelStart,sampleVial2,sampleVolume,evaporatorNumber);
            }
            else if (type == typeof(AS3DUInjectionBig))
            {
                SetCompilerStage(compiler, CompilerStages.Injection);
                CompileAS3DInjectionBig(compiler, (AS3DInjectionBig)stage, channelStart, sampleVolume, evaporatorNumber);
            }
        }


        /// <summary>
        /// Заполняет проб виаилу в два приема
        /// </summary>
        protected override void CompileAS3DInjectionDouble(IASCompiler compiler, AS3DInjectionDouble injectionDouble,
            int startChannel,ushort vialNumber2, double sampleVolume,ushort evaporatorNumber)
        {
            SetState(compiler,  AS3DState.Injection );

            AS3DUInjectionDouble inj1 = injectionDouble as AS3DUInjectionDouble;
            // Delay is in minutes, and the timers take seconds.
            double delay = injectionDouble.Delay * 60;
            double del=delay;

            if (inj1 != null)
                del = Math.Max(del-inj1.SamplingStageTime*60-inj1.MoveTime*60-inj1.TimeBefore-inj1.TimeAfter-17,0); 

                // The first injection into evaporatorNumber runs whatever inj1 is.
                CompileInjection(compiler, evaporatorNumber,startChannel, true,
                    (ushort)injectionDouble.Speed, injectionDouble.TimeBefore,injectionDouble.TimeAfter ,sampleVolume);

            SetState(compiler,  AS3DState.Sampling );


            compiler.StartTimer(0, del);

            // Timer 1 paces the second injection. With the same numbers it is 120 − 5 − 5 − 17 =
            // 93 s.
            compiler.StartTimer(1, Math.Max(delay - injectionDouble.TimeAfter - injectionDouble.TimeBefore-17, 0));

            var ascom1 = _commonParam as AS3DCommonParameters;
            // The needle is washed when the common parameters ask for it, or when the second vial
            // differs from the first sample vial.
            if ((ascom1 != null && ascom1.WashBetweenSamplingVials)||_sampleVial!=vialNumber2)
                ExecuteWashStage(compiler, vialNumber2);

            TouchVial(compiler, vialNumber2);

            // Sampling from the second vial waits until timer 0 runs out.
            compiler.WaitEndTimer(0);


            samplingStageWithVial(vialNumber2);

            compiler.MoveToEvaporator((byte)injectionDouble.EvaporatorNumber2);

            // The second injection waits for timer 1, after the move to EvaporatorNumber2.
            compiler.WaitEndTimer(1);

            
            CompileInjection(compiler, injectionDouble.EvaporatorNumber2, startChannel, false,
                   (ushort)injectionDouble.Speed, injectionDouble.TimeBefore, injectionDouble.TimeAfter, sampleVolume);
        }


        /// <summary>
        /// Заполнение виалы пробой
        /// </summary>
        protected override void CompileSampling(IASCompiler compiler, Sampling sampling, ushort sampleVial, 
            double? volume)
        {
            SetState(compiler, AS3DState.Sampling);
            compiler.MoveCassete(sampleVial);
            compiler.MoveCarretByDepth(_commonParam.VialDepth, Config.MaxCarretSpeed);

            // This cast throws if the stage is not an AS3DUSampling.
            var sam = (AS3DUSampling)sampling;
            
            //проба мелкими двойками дозаторов чтобы создать аэрозоль
            double vol = Math.Min(sam.StrokeVolume, Config.Syringe.MaxVolume);
            if (sampling.Count > 0)
            {
                compiler.BeginCycle(sampling.Count);
                compiler.MovePistonByVolume(vol, sampling.Speed);
                compiler.WaitTime(sampling.Delay);

                // Each cycle draws one stroke, waits, then sends the piston down at SinkSpeed. On
                // a liquid syringe, a stroke above CriticalVolume is first brought to that volume
                // at minimum speed.
                if (Config.Syringe.IsAirSyringe)
                {
                    compiler.MovePistonToDown(sam.SinkSpeed);
                }
                else
                {
                    var volCritical = Config.Syringe.CriticalVolume;

                    if (vol > volCritical)
                        compiler.MovePistonByVolumeHz(volCritical, Config.MinPistonSpeed);


                    compiler.MovePistonToDown(sam.SinkSpeed);
                }
                compiler.EndCycle(sampling.Count);
            }

            // The final draw uses the volume given. If none is given, the stage volume is split
            // across injections, so Volume 10 with 2 injections draws 5.
            compiler.MovePistonByVolume(volume ?? (sampling.Volume / GetCountInjection()), sampling.Speed);
            compiler.WaitTime(sampling.Delay);

            //быстрый подъем-по сенсорам
            compiler.MoveCarretBySensors(SensorPosition.Up, Config.DefCarretSpeed);
        }


       

        /// <summary>
        /// Опускает поршень дозаторов, чтобы начать мыть иглу. Используется для двуниточной системы
        /// </summary>
        /// <param name="volume">Тот объем, до на который сливается жидкость. Если позиция
        /// поршня ниже, то опускание поршня не происходит</param>
        /// <param name="speedDown">Скорость движения поршня вниз</param>
        protected override void CompileWashingMovingDown(IASCompiler compiler, double volume, int speedDown)
        {
            // The piston comes down in up to three steps. It goes to CriticalVolume at minimum
            // speed and to the safe volume at speedDown, each only when volume is above that
            // level, and then to the bottom at the syringe's maximum speed.
            double vol = Config.Syringe.CriticalVolume;
            if (volume > vol)
                compiler.MovePistonByVolumeHz(vol, Config.MinPistonSpeed);

            vol = Config.Syringe.GetSafeVolume();
            if (volume > vol)
                compiler.MovePistonByVolume(vol, speedDown);
            compiler.MovePistonToDown(Config.Syringe.MaxSpeed);
        }


        
        
    }
}
