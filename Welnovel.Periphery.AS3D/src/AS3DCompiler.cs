/*
 * Turns AS3D method stages into low-level commands for an IASCompiler, building on the AS2Compiler
 * sequence logic. Most overrides first emit SetState with an AS3DState value and then hand off to
 * the base class, so the device can report which phase it is in. CompileUnknown sends the three
 * AS3D injection stage types, which the base class does not handle, to the matching compile
 * methods here. MakeWashing and CompileTopWashing add AS3D-specific motion sequences, and their
 * command order is the order the device runs them in. Config reads the shared _config field, so it
 * only works when that field holds an AS3DConfig.
 */
using System;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;
using IASCompiler = Welnovel.Periphery.ASCommon.IASCompiler;

namespace Welnovel.Periphery.AS3D
{
   public class AS3DCompiler : AS2Compiler<IASCompiler>
   {
      /// <summary>
      /// Cassette position returned by GetSlivVial. MakeWashing reaches the sliv through
      /// MoveToSliv, and CompileTopWashing moves the cassette straight to this position.
      /// </summary>
      private const byte SlivVial = 249;

      protected override ushort GetSlivVial()
      {
         return SlivVial;
      }

      /// <summary>
      /// Only VialDouble gets its own code, 250. Every other SpecialVials value falls through to
      /// the base mapping. VialDouble is one of the wash-vial choices that
      /// AS3DMethod.CreateSolventWashing offers.
      /// </summary>
      protected override ushort GetVialCode(SpecialVials specialVials)
      {
         if (specialVials == SpecialVials.VialDouble)
            return 250;
         return base.GetVialCode(specialVials);
      }

      /// <summary>
      /// A direct cast, so reading it throws InvalidCastException if _config holds a config of
      /// another type.
      /// </summary>
      public AS3DConfig Config
      {
         get { return (AS3DConfig)_config; }
      }

      protected void SetState(IASCompiler compiler, AS3DState state)
      {
         compiler.SetState((byte)state);
      }

      /// <summary>
      /// Flushes at the sliv position. The carriage goes down to SlivVialDepth, the piston goes to
      /// the wash-up position, and the valve stays open for WashingTime. The valve is then closed,
      /// the piston is moved down at speed 1, and the carriage returns to the upper sensor.
      /// </summary>
      public override void CompileTopWashing(IASCompiler compiler, TopWashing topWashing)
      {
         SetState(compiler, AS3DState.SolventWashing);
         compiler.MoveCassete(GetSlivVial(), null);
         compiler.MoveCarretByDepth(Config.SlivVialDepth, Config.DefCarretSpeed);
         compiler.MovePistonToWashUpPosition((int)Config.DefPistonSpeed);
         compiler.Valve(ValveState.On);
         compiler.WaitTime(topWashing.WashingTime);
         compiler.Valve(ValveState.Off);
         compiler.MovePistonToDown(1);
         compiler.MoveCarretBySensors(SensorPosition.Up, _config.DefCarretSpeed);
      }

      /// <summary>
      /// The match compares exact runtime types, so a subclass of these stage types is not
      /// recognised. A stage that matches none of the three emits nothing here. Each branch marks
      /// the compiler stage as Injection before compiling.
      /// </summary>
      protected override void CompileUnknown(IASCompiler compiler, Stage stage, int channelStart, ushort sampleVial, ushort sampleVial2, double sampleVolume, ushort evaporatorNumber)
      {
         Type stageType = stage.GetType();
         if (stageType == typeof(AS3DInjection))
         {
            SetCompilerStage(compiler, CompilerStages.Injection);
            CompileAS3DInjection(compiler, (AS3DInjection) stage, channelStart, sampleVolume, evaporatorNumber);
         }
         else if (stageType == typeof(AS3DInjectionDouble))
         {
            SetCompilerStage(compiler, CompilerStages.Injection);
            CompileAS3DInjectionDouble(compiler, (AS3DInjectionDouble)stage, channelStart, sampleVial2, sampleVolume, evaporatorNumber);
         }
         else if (stageType == typeof(AS3DInjectionBig))
         {
            SetCompilerStage(compiler, CompilerStages.Injection);
            CompileAS3DInjectionBig(compiler, (AS3DInjectionBig)stage, channelStart, sampleVolume, evaporatorNumber);
         }
      }

      public override void CompileAirWashing(IASCompiler compiler, AirWashing airWashing)
      {
         SetState(compiler, AS3DState.SolventWashing);
         base.CompileAirWashing(compiler, airWashing);
      }

      public override void CompileSolventWashing(IASCompiler compiler, SolventWashing solventWashing)
      {
         SetState(compiler, AS3DState.SolventWashing);
         base.CompileSolventWashing(compiler, solventWashing);
      }

      public override void CompileSampleWashing(IASCompiler compiler, SampleWashing sampleWashing, ushort sampleVial)
      {
         SetState(compiler, AS3DState.SampleWashing);
         base.CompileSampleWashing(compiler, sampleWashing, sampleVial);
      }

      /// <summary>
      /// Emits one cycle that the device repeats count times. Each pass moves to the vial, lowers
      /// the carriage to depth at MaxCarretSpeed, moves the piston by volume and waits the sampling
      /// delay. It then raises the carriage, switches the goal to Extended, moves to the sliv,
      /// lowers to SlivVialDepth, switches the goal back to Compact, expels and raises the carriage
      /// again.
      /// </summary>
      protected override void MakeWashing(IASCompiler compiler,
         ushort vial,
         ushort[] sliv,
         double volume,
         int count,
         int speedDown,
         double depth,
         int? speedUp = null,
         double? maxVolume = null)
      {
         double sDelay = GetSamplingStageDelay();
         compiler.BeginCycle(count);
         compiler.MoveCassete(vial, null);
         compiler.MoveCarretByDepth(depth, _config.MaxCarretSpeed);
         compiler.MovePistonByVolumeHz(volume, _config.DefPistonSpeed);
         compiler.WaitTime(sDelay);
         compiler.MoveCarretBySensors(SensorPosition.Up, _config.DefCarretSpeed);
         compiler.SetGoal(Goal.Extended);
         MoveToSliv(compiler, sliv, false);
         compiler.MoveCarretByDepth(Config.SlivVialDepth, Config.DefCarretSpeed);
         compiler.SetGoal(Goal.Compact);

         // The expel speed and any slow first portion are decided in CompileWashingMovingDown,
         // which subclasses can override.
         CompileWashingMovingDown(compiler,volume,speedDown);
         compiler.MoveCarretBySensors(SensorPosition.Up, _config.DefCarretSpeed);
         compiler.EndCycle(count);
      }

      /// <summary>
      /// When speedDown &gt; 1 and the volume exceeds the syringe's safe volume, the piston first
      /// moves by the safe volume at MinPistonSpeed and then finishes at speedDown. For example,
      /// with a safe volume of 5, a volume of 8 and speedDown 3, it moves 5 at minimum speed and
      /// then goes to the bottom at speed 3. With speedDown of 1 or less, the whole stroke runs at
      /// MinPistonSpeed.
      /// </summary>
      protected virtual void CompileWashingMovingDown(IASCompiler compiler,double volume, int speedDown)
      {
            double safeVol = _config.Syringe.GetSafeVolume();
            if (speedDown > 1)
            {
               if (volume > safeVol)
               {
                  compiler.MovePistonByVolumeHz(safeVol, Config.MinPistonSpeed);
               }
               compiler.MovePistonToDown(speedDown);
            }
            else
            {
               compiler.MovePistonToDownHz(Config.MinPistonSpeed);
            }
      }

      protected override void CompileAirSampling(IASCompiler compiler, AirSyringeSampling sampling, ushort sampleVial)
      {
         SetState(compiler, AS3DState.Sampling);
         base.CompileAirSampling(compiler, sampling, sampleVial);
      }

      protected override void CompileSampling(IASCompiler compiler, Sampling sampling, ushort sampleVial, double? volume)
      {
         SetState(compiler, AS3DState.Sampling);
         base.CompileSampling(compiler, sampling, sampleVial, volume);
      }

      protected override void CompileSamplingSandwich(IASCompiler compiler, SamplingSandwich samplingSandwich, ushort sampleVial, double? volume)
      {
         SetState(compiler, AS3DState.Sampling);
         base.CompileSamplingSandwich(compiler, samplingSandwich, sampleVial, volume);
      }

      protected override void CompileSamplingSandwichWithSolvent(IASCompiler compiler, SamplingSandwichWithSolvent sampling, ushort sampleVial, double? volume)
      {
         SetState(compiler, AS3DState.Sampling);
         base.CompileSamplingSandwichWithSolvent(compiler, sampling, sampleVial, volume);
      }

      protected override void CompileSamplingSandwichWithStandart(IASCompiler compiler, SamplingSandwichWithStandart sampling, ushort sampleVial, double? volume)
      {
         SetState(compiler, AS3DState.Sampling);
         base.CompileSamplingSandwichWithStandart(compiler, sampling, sampleVial, volume);
      }

      protected virtual void CompileAS3DInjection(IASCompiler compiler, AS3DInjection injection,
         int startChannel, double sampleVolume, ushort evaporatorNumber)
      {
         // The single injection always passes true for the flag that distinguishes it from the
         // second shot of a double injection.
         SetState(compiler, AS3DState.Injection);
         CompileInjection(compiler, evaporatorNumber, startChannel, true, (ushort)injection.Speed, injection.TimeBefore, injection.TimeAfter, sampleVolume);
      }

      /// <summary>
      /// Injects into evaporatorNumber, optionally washes, and then takes a second sample from
      /// vialNumber2. That sample is injected into EvaporatorNumber2 on the same start channel,
      /// with the flag set to false. Both shots use the same speed, timing and sampleVolume.
      /// </summary>
      protected virtual void CompileAS3DInjectionDouble(IASCompiler compiler,
         AS3DInjectionDouble injectionDouble, int startChannel, ushort vialNumber2, double sampleVolume, ushort evaporatorNumber)
      {
         SetState(compiler, AS3DState.Injection);
         CompileInjection(compiler, evaporatorNumber, startChannel, true, (ushort)injectionDouble.Speed, injectionDouble.TimeBefore, injectionDouble.TimeAfter, sampleVolume);

         AS3DCommonParameters commonParameters = _commonParam as AS3DCommonParameters;
         // The wash runs when the common parameters ask for washing between vials, or when the
         // second vial differs from _sampleVial. If _commonParam is not an AS3DCommonParameters,
         // only the vial comparison decides.
         if ((commonParameters != null && commonParameters.WashBetweenSamplingVials) || _sampleVial != vialNumber2)
         {
            ExecuteWashStage(compiler, vialNumber2);
         }
         TouchVial(compiler,vialNumber2);
         // The device waits injectionDouble.Delay for a new state before the second sample is
         // recorded against vialNumber2.
         compiler.WaitOnNewState(injectionDouble.Delay);
         samplingStageWithVial(vialNumber2);
         CompileInjection(compiler, injectionDouble.EvaporatorNumber2, startChannel, false, (ushort)injectionDouble.Speed, injectionDouble.TimeBefore, injectionDouble.TimeAfter, sampleVolume);
      }

      /// <summary>
      /// Moves the cassette to the vial, drives the carriage to depth 0 at maximum speed, and lifts
      /// it back to the upper sensor.
      /// </summary>
      protected virtual void TouchVial(IASCompiler compiler, ushort vialNumber)
      {
         compiler.MoveCassete(vialNumber, null);
         compiler.MoveCarretByDepth(0, Config.MaxCarretSpeed);
         compiler.MoveCarretBySensors(SensorPosition.Up, Config.DefCarretSpeed);
      }

      protected virtual void CompileAS3DInjectionBig(IASCompiler compiler, AS3DInjectionBig injection, int startChannel, double sampleVolume, ushort evaporatorNumber)
      {
         SetState(compiler, AS3DState.Injection);
         base.CompileInjectionBig(compiler, injection, evaporatorNumber, startChannel, sampleVolume);
      }
   }
}
