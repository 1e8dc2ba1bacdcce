/*
 * Compiles autosampler stages for a double injection and adds stopwatch markers around the steps
 * before the second injection. Compile records whether an active AS3DU2InjectionDouble stage
 * exists. When it does, the sampling overrides move the cassette to the sample vial and wrap the
 * base sampling in stopwatch 1. CompileAS3DInjectionDouble injects once and then times the wash
 * and vial move (2), the evaporator move (3) and the contact heating (4) before a SmartWait, which
 * the connection shortens by the measured seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS3D;
using Welnovel.Periphery.AS3DU;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS3DU2
{
    public class AS3DUCompiler : AS3DU.AS3DUCompiler
    {
        /// <summary>
        /// Set in Compile before the base compiler is called, so the sampling overrides reached
        /// during that call see the value for the current stage list; it keeps that value until the
        /// next Compile.
        /// </summary>
        private bool isInjectionDouble;

        public override byte[] Compile(IEnumerable<Stage> stages, AS2Config config, IASCompiler compiler, int startChannel, ushort sampleVial, double? volume = null, ushort sampleVial2 = 0, ushort evaporatorNumber = 1)
        {
            var inj = stages.Where(st => st is AS3DU2InjectionDouble && st.IsActive).FirstOrDefault() as AS3DU2InjectionDouble;
            isInjectionDouble = inj != null;
            return base.Compile(stages, config, compiler, startChannel, sampleVial, volume, sampleVial2, evaporatorNumber);
        }

        protected override void CompileSampling(IASCompiler compiler, Sampling sampling, ushort sampleVial, double? volume)
        {
            MeasureSamplingTime(compiler, sampleVial, () => base.CompileSampling(compiler, sampling, sampleVial, volume));
        }

        protected override void CompileAirSampling(IASCompiler compiler, AirSyringeSampling sampling, ushort sampleVial)
        {
            MeasureSamplingTime(compiler, sampleVial, () => base.CompileAirSampling(compiler, sampling, sampleVial));
        }

        protected override void CompileSamplingSandwich(IASCompiler compiler, SamplingSandwich samplingSandwich, ushort sampleVial, double? volume)
        {
            MeasureSamplingTime(compiler, sampleVial, () => base.CompileSamplingSandwich(compiler, samplingSandwich, sampleVial, volume));
        }

        protected override void CompileSamplingSandwichWithSolvent(IASCompiler compiler, SamplingSandwichWithSolvent sampling, ushort sampleVial, double? volume)
        {
            MeasureSamplingTime(compiler, sampleVial, () => base.CompileSamplingSandwichWithSolvent(compiler, sampling, sampleVial, volume));
        }

        protected override void CompileSamplingSandwichWithStandart(IASCompiler compiler, SamplingSandwichWithStandart sampling, ushort sampleVial, double? volume)
        {
            MeasureSamplingTime(compiler, sampleVial, () => base.CompileSamplingSandwichWithStandart(compiler, sampling, sampleVial, volume));
        }

        /// <summary>
        /// With a double injection the cassette move to the sample vial happens outside the
        /// stopwatch, and only the sampling itself is counted against the SmartWait delay;
        /// otherwise the sampling runs unchanged.
        /// </summary>
        private void MeasureSamplingTime(IASCompiler compiler, ushort sampleVial, Action action)
        {
            if (isInjectionDouble)
            {
                compiler.MoveCassete(sampleVial, null);
                MeasureOperationTime(compiler, action, 1);
            }
            else action();
        }

        private void MeasureOperationTime(IASCompiler compiler, Action action, int num)
        {
            compiler.StartStopwatch(num);
            action();
            compiler.FinishStopwatch(num);
        }

        protected override void CompileAS3DInjection(IASCompiler compiler, AS3DInjection injection, int startChannel, double sampleVolume, ushort evaporatorNumber)
        {
            base.CompileInjection(compiler, injection, startChannel, sampleVolume, evaporatorNumber);
        }

        protected override void CompileAS3DInjectionDouble(IASCompiler compiler, AS3DInjectionDouble injectionDouble, int startChannel, ushort vialNumber2, double sampleVolume, ushort evaporatorNumber)
        {
            // Delay is multiplied by 60 into the seconds that SmartWait uses on the connection
            // side. Example: Delay 2 gives 120, and with TimeBefore 10 and TimeAfter 5 the line
            // below leaves 120 - 10 - 5 - 16 = 89.
            var delay = injectionDouble.Delay*60;

            base.CompileInjection(compiler, injectionDouble, startChannel, sampleVolume, evaporatorNumber);

            if (injectionDouble != null)
                delay = delay - injectionDouble.TimeBefore - injectionDouble.TimeAfter - 2*8;

            compiler.StartStopwatch(2);

            var commonParam = _commonParam as AS3DCommonParameters;
            if ((commonParam != null && commonParam.WashBetweenSamplingVials) || _sampleVial != vialNumber2)
                ExecuteWashStage(compiler, vialNumber2);
            compiler.MoveCassete(vialNumber2);

            compiler.FinishStopwatch(2);

            // The connection doubles the time measured by stopwatch 3, and the identical move
            // before the second injection below is not timed.
            MeasureOperationTime(compiler, () => compiler.MoveToEvaporator((byte)injectionDouble.EvaporatorNumber2), 3);

            //Прогреваем на контакте
            compiler.StartStopwatch(4);
            TouchVial(compiler, vialNumber2);
            compiler.FinishStopwatch(4);

            // At run time this waits the delay minus the seconds accumulated by stopwatches since
            // the last reset, never below zero: 89 with 30 measured seconds waits 59.
            SetCompilerStage(compiler, CompilerStages.Waiting);
            compiler.SmartWait(delay);
            SetCompilerStage(compiler, CompilerStages.Sampling);
            samplingStageWithVial(vialNumber2);
            SetCompilerStage(compiler, CompilerStages.Injection);

            compiler.MoveToEvaporator((byte)injectionDouble.EvaporatorNumber2);

            base.CompileInjection(compiler, injectionDouble, startChannel, sampleVolume, injectionDouble.EvaporatorNumber2);
        }

        public override void CompileTopWashing(IASCompiler compiler, TopWashing topWashing)
        {
            // The washing action draws the syringe's safe volume at the minimum piston speed, then
            // drives the piston down at the syringe's maximum speed for that volume.
            base.TopWashingMake(compiler, topWashing, () =>
                {
                    var volume = _config.Syringe.GetSafeVolume();
                    compiler.MovePistonByVolumeHz(volume, _config.MinPistonSpeed);
                    compiler.MovePistonToDown(_config.Syringe.GetMaxSpeed(volume));
                });
        }
    }
}
