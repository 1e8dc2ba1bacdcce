/*
 * Compiles one AS3DUMethod for one vial into an ordered array of sequencer elements: HS commands,
 * timers, workflow checkpoints and enter-probe elements. CompileMethod first stores the config and
 * builds the unit converters from it. It then emits the temperature and shaker setup, enters the
 * vial to its incubator position and adds the incubation timer. Next it walks the active stages in
 * list order, and each per-stage Compile method appends to the shared program element list. The
 * other public Compile methods read _config, the converters and curVial, so they depend on
 * CompileMethod having set them for the current vial. The run ends with a move to position 0,
 * after which every element is numbered in emission order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Welnovel.Periphery.SequencePlayer;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.AS3DU;
using Welnovel.Periphery.ASHS;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.AS2M;

using Resources = Welnovel.Periphery.ASCommon.Properties.Resources;
using PeripheryResources = Welnovel.Periphery.AS3DU2ThermoAux.Properties.Resources;
using AS2MResources = Welnovel.Periphery.AS2M.Properties.Resources;

namespace Welnovel.Periphery.AS3DU2ThermoAux
{
  internal class AS3DUCompiler : BaseHSCompiler<IHSVial>
  {
    /// <summary>
    /// Converts a carriage depth to steps: the depth is divided by config.PP4, rounded half away
    /// from zero and narrowed through ushort; with PP4 of 0.5, a depth of 12.25 gives 24.5, which
    /// rounds to 25.
    /// </summary>
    private Func<double, int> carretSteps;
    /// <summary>
    /// Volume-to-steps and speed converters, both delegating to the config's syringe with PP3.
    /// </summary>
    private Func<double, int> volumeSteps;
    private Func<double, int> speedToInt;
    /// <summary>
    /// Set by CompileMethod before any stage is compiled; every helper reads it, so it must be
    /// assigned first.
    /// </summary>
    private AS3DUConfig _config;
    /// <summary>
    /// Re-runs the sampling stage that was compiled most recently; CompileInjectionBig calls it
    /// inside its repeat cycle to draw sample again before each repeated injection.
    /// </summary>
    private Action samplingStage;

    public SeqObject[] CompileMethod(AS3DUMethod method, IHSVial vial, AS3DUConfig config)
    {
      this._config = config;
      this.carretSteps = (Func<double, int>) (a => (int) (ushort) Math.Round(a / (double) config.PP4, MidpointRounding.AwayFromZero));
      this.volumeSteps = (Func<double, int>) (a => config.Syringe.VolumeToSteps(a, config.PP3));
      this.speedToInt = (Func<double, int>) (a => this._config.Syringe.SpeedTo(a, config.PP3));
      this.curVial = vial;
      // Cleared on every compile so that a closure left over from the previous vial is not
      // replayed.
      this.samplingStage = null;
      CommonParameters commonParameters = method.CommonParameters;
      // Thermostat and syringe temperatures are emitted first, so they come before vial loading in
      // the sequence.
      this.CompileTempMethod(commonParameters.ThermostatTemp, commonParameters.SyringeTemp, 0.0, true);
      if (((Stage) method.Shaker).IsActive)
        this.CompileShaker(method.Shaker);
      ObservableCollection<Stage> stages = ((BasePeripheryMethod) method).Stages;
      this.CompileWorkflowCheckPoint(vial, Resources.Stage_ThermostatLoading);
      // EnterVial takes the vial number as source and the incubator position as target; ExitVial
      // in returnVial swaps these two arguments.
      this.Add(HSCommand.EnterVial, vial.VialNumber, this.GetIncubatorPosition(vial), 0);
      // The incubation timer uses block 2; the TimerStart commands below (wait for that timer to
      // run out) refer to the same block, so both must change together.
      int incubatorBlock = 2;
      this.GetProgramElements().Add(new HSTimer((object) vial, incubatorBlock, vial.IncubationTime, 0));
      // Emitted after each injection stage: a parameterless HSShaker element followed by ExitVial
      // back to the vial number.
      Action returnVial = (Action) (() =>
      {
        this.GetProgramElements().Add(new HSShaker());
        this.Add(HSCommand.ExitVial, this.GetIncubatorPosition(vial), vial.VialNumber, 0);
      });
      bool thermoLoaded = false;
      foreach (Stage stage in (IEnumerable<Stage>) stages)
      {
        if (stage.IsActive)
        {
          // Sampling and washing wait for the end of the incubation (TimerStart). With an active
          // needle thermostating stage the needle heats in a free thermostat position during that
          // wait, emitted once, guarded by thermoLoaded; without one, TimerStart is added again for
          // each such stage.
          if (stage is SamplingBase || stage is SampleWashing)
          {
            // The search covers the whole stage list, so an active NeedleThermostating stage
            // listed after sampling still counts.
            if (((IEnumerable<Stage>) stages).FirstOrDefault<Stage>((Func<Stage, bool>) (stg =>
            {
              if (stg is NeedleThermostating)
                return stg.IsActive;
              return false;
            })) == null)
              this.Add(HSCommand.TimerStart, incubatorBlock, 0, 0);
            else if (!thermoLoaded)
            {
              this.NeedleThermostating(incubatorBlock, vial);
              thermoLoaded = true;
            }
            // Only sampling stages get the Sampling checkpoint here; CompileSampleWashing adds its
            // own checkpoint.
            if (stage is SamplingBase)
              this.CompileWorkflowCheckPoint(this.curVial, Resources.Stage_Sampling);
          }
          else if (stage is Injection)
            this.CompileWorkflowCheckPoint(this.curVial, Resources.Stage_Injection);
          // Only the first matching type test runs; the two sandwich variants are tested before
          // SamplingSandwich, so they reach their own compilers even if they derive from it.
          if (stage is SolventWashing)
            this.CompileSolventWashing((SolventWashing) stage, method);
          else if (stage is SampleWashing)
            this.CompileSampleWashing((SampleWashing) stage, method, vial);
          else if (stage is AS3DUInjectionBig)
          {
            // Relies on a sampling stage having run earlier in the loop; if none did,
            // samplingStage is null and the repeated injections would fail when CountInjection is
            // above 1.
            this.CompileInjectionBig(method, vial, this.samplingStage);
            // Compiled from method.InjectionBig rather than from this stage object.
            returnVial();
          }
          else if (stage is AS3DUInjection)
          {
            // curVial is the same vial passed in, so its evaporator number is used.
            int evaporatorNumber = this.curVial.EvaporatorNumber;
            // repeatStart false marks this as a first injection.
            this.CompileInjection(method, vial, (Injection) stage, evaporatorNumber, false);
            returnVial();
          }
          else if (stage is Sampling)
          {
            // CompileSampling reads method.Sampling, not the stage object; the closure is kept so
            // that a later big injection can replay it.
            this.samplingStage = () => this.CompileSampling(method, vial);
            this.samplingStage();
          }
          else if (stage is SamplingSandwichWithSolvent)
          {
            // A local for each branch, so the stored closure keeps this particular stage.
            SamplingSandwichWithSolvent sandwichStage = (SamplingSandwichWithSolvent) stage;
            this.samplingStage = () => this.CompileSamplingSandwichWithSolvent(method, vial, sandwichStage);
            this.samplingStage();
          }
          else if (stage is SamplingSandwichWithStandart)
          {
            SamplingSandwichWithStandart sandwichStage = (SamplingSandwichWithStandart) stage;
            this.samplingStage = () => this.CompileSamplingSandwichWithStandart(method, vial, sandwichStage);
            this.samplingStage();
          }
          else if (stage is SamplingSandwich)
          {
            SamplingSandwich sandwichStage = (SamplingSandwich) stage;
            this.samplingStage = () => this.CompileSamplingSandwich(method, vial, sandwichStage);
            this.samplingStage();
          }
        }
      }
      this.CompileMoveToVial(0);
      HSElement[] hsElementArray = this.ProgramElements.ToArray();
      // Numbers run from 0 upward in emission order and include the elements added by returnVial
      // and by the cycles.
      int ordinalNumber = 0;
      foreach (HSElement hsElement in hsElementArray)
        hsElement.OrdinalNumber = ordinalNumber++;
      // The returned array is hsElementArray itself.
      return (SeqObject[]) hsElementArray;
    }

    public void CompileSolventWashing(SolventWashing solventWashing, AS3DUMethod method)
    {
      double volume = solventWashing.Volume;
      int count = solventWashing.Count;
      // Nothing is emitted, not even the checkpoint, when the volume is 0 within double.Epsilon,
      // the count is 0 or no wash vials are listed.
      if (Utils.IsSame(volume, 0.0, double.Epsilon) || count == 0 || PeriperyUtils.IsEmpty((Array) solventWashing.WashVials))
        return;
      this.CompileWorkflowCheckPoint(this.curVial, Resources.Stage_SolventWashing);
      // Each wash vial gets its own washing cycle, repeated count times, at the depth chosen by
      // GetSolventVialDepth.
      foreach (SpecialVials washVial in solventWashing.WashVials)
        this.MakeWashing(method, () => this.CompileMoveToVial((int) this.GetVialCode(washVial)), this.GetSolventVialDepth(method), solventWashing.Volume, solventWashing.Speed, count);
    }

    public void CompileSampleWashing(SampleWashing sampleWashing, AS3DUMethod method, IHSVial vial)
    {
      double volume = sampleWashing.Volume;
      int count = sampleWashing.Count;
      // Skipped, without a checkpoint, when the volume is 0 or the count is 0.
      if (Utils.IsSame(volume, 0.0, double.Epsilon) || count == 0)
        return;
      this.CompileWorkflowCheckPoint(this.curVial, Resources.Stage_SampleWashing);
      // Sample washing draws from the vial at its incubator position, at the method's VialDepth.
      this.MakeWashing(method, () => this.CompileMoveToIncubator(vial), method.CommonParameters.VialDepth, sampleWashing.Volume, sampleWashing.Speed, count);
    }

    /// <summary>
    /// Inside one cycle repeated count times: move to the position, lower the carriage to depth,
    /// aspirate the volume at DefPistonSpeed, wait, raise, then empty into the waste vial via
    /// CompileSaveSliv.
    /// </summary>
    protected void MakeWashing(AS3DUMethod method, Action washingPosMovement, double depth, double volume, double speed, int count)
    {
      this.BeginCycle();
      // Every wait uses the sampling stage's Delay divided by 60 (30 becomes 0.5), and the washing
      // stage has no delay of its own; without a sampling stage the delay is 0.
      double delay = this.GetSamplingStageDelay(method)/60.0;
      washingPosMovement();
      this.CompileCarretMovement(depth);
      this.CompilePistonMovement(volume, (int) _config.DefPistonSpeed);
      this.CompileDelay(delay, 0);
      this.CompileCarretMovement(-1.0);
      this.CompileSaveSliv(volume, speed, delay);
      this.EndCycle(count);
    }

    /// <summary>
    /// Special wash vials are numbered right after the regular vials: with MaxVialNumber 150,
    /// UpWash is 151 and Suppl_Wash3 is 156. Any other value throws PeripheryException carrying the
    /// enum name.
    /// </summary>
    protected ushort GetVialCode(SpecialVials specialVials)
    {
      int maxVialNumber = this._config.MaxVialNumber;
      switch (specialVials)
      {
          case SpecialVials.UpWash:
              return (ushort) (maxVialNumber + 1);
          case SpecialVials.NormalWash:
              return (ushort) (maxVialNumber + 2);
          case SpecialVials.HighPolarWash:
              return (ushort) (maxVialNumber + 3);
          case SpecialVials.Suppl_Wash1:
              return (ushort) (maxVialNumber + 4);
          case SpecialVials.Suppl_Wash2:
              return (ushort) (maxVialNumber + 5);
          case SpecialVials.Suppl_Wash3:
              return (ushort) (maxVialNumber + 6);
          default:
              throw new PeripheryException(AS2MResources.GetVialCode_UnacceptableVial)
              {
                  Parameters = new [] { specialVials.ToString() }
              };
      }
    }

    protected ushort GetSlivVial()
    {
      // With the defaults this is 150 + 4 + 1 = 155.
      return (ushort) (this._config.MaxVialNumber + this._config.CountWashVials + 1);
    }

    private void CompilePistonMovement(double position, int speed)
    {
      // Piston positions are absolute targets; 0.0 is sent as step 0 without conversion, and the
      // int speed is converted through speedToInt.
      this.Add(HSCommand.MovePltAsp, position == 0.0 ? 0 : this.volumeSteps(position), this.speedToInt((double) speed), 0);
    }

    private void CompileCarretMovement(double position)
    {
      // -1.0 is a sentinel sent as raw -1 instead of being converted; it follows every lowering of
      // the carriage.
      this.Add(HSCommand.MoveX, position == -1.0 ? -1 : this.carretSteps(position), 0, 0);
    }

    protected SamplingBase GetSamplingStage(AS3DUMethod method)
    {
      // Takes the first SamplingBase stage whether it is active or not.
      return (SamplingBase) ((IEnumerable<Stage>) ((BasePeripheryMethod) method).Stages).FirstOrDefault<Stage>((Func<Stage, bool>) (a => a is SamplingBase));
    }

    protected double GetSamplingStageDelay(AS3DUMethod method)
    {
      SamplingBase samplingStage = this.GetSamplingStage(method);
      if (samplingStage != null)
        return samplingStage.Delay;
      return 0.0;
    }

    /// <summary>
    /// Moves to the waste vial, lowers to SlivVialDepth and drives the piston back to 0, then waits
    /// and raises. If the requested speed is above the syringe's safe speed for this volume and the
    /// volume is above the safe volume, the piston first goes down to the safe volume at
    /// MinPistonSpeed. For example, volume 8 with a safe volume of 5 moves to 5 slowly, then to 0
    /// at the requested speed.
    /// </summary>
    private void CompileSaveSliv(double volume, double speed, double delay)
    {
      this.CompileMoveToVial((int) this.GetSlivVial());
      this.CompileCarretMovement(this._config.SlivVialDepth);
      double safeSpeed = this._config.Syringe.GetSafeSpeed(volume, speed);
      if (speed > safeSpeed)
      {
        double safeVolume = this._config.Syringe.GetSafeVolume();
        if (volume > safeVolume)
          this.CompilePistonMovement(safeVolume, (int) this._config.MinPistonSpeed);
        this.CompilePistonMovement(0.0, (int) speed);
      }
      else
        this.CompilePistonMovement(0.0, (int) speed);
      this.CompileDelay(delay, 0);
      this.CompileCarretMovement(-1.0);
    }

    /// <summary>
    /// A configured SolventVialDepth wins but is capped at MaxSolventVialDepth, so 45 becomes 41
    /// with the defaults. Without one, the method's VialDepth is used, or MaxVialDepth when method
    /// is null.
    /// </summary>
    protected double GetSolventVialDepth(AS3DUMethod method)
    {
      if (!this._config.SolventVialDepth.HasValue)
        return method == null ? this._config.MaxVialDepth : method.CommonParameters.VialDepth;
      double solventVialDepth = (double) this._config.SolventVialDepth.Value;
      if (solventVialDepth > _config.MaxSolventVialDepth)
        return _config.MaxSolventVialDepth;
      return solventVialDepth;
    }

    protected void CompileWorkflowCheckPoint(IHSVial vial, string info)
    {
      this.GetProgramElements().Add(new HSWorkflowCheckPointElement((object) vial, info));
    }

    /// <summary>
    /// When the free position equals the incubator position, the needle only waits on the timer.
    /// Otherwise it moves there, lowers to MaxVialDepth, waits for the timer with the carriage
    /// lowered, then raises.
    /// </summary>
    protected void NeedleThermostating(int thermoTimer, IHSVial vial)
    {
      int availableThermoNeedlePosition = this.GetAvailableThermoNeedlePosition(vial);
      if (availableThermoNeedlePosition == this.GetIncubatorPosition(vial))
      {
        this.Add(HSCommand.TimerStart, thermoTimer, 0, 0);
      }
      else
      {
        this.CompileWorkflowCheckPoint(vial, PeripheryResources.NeedleThermostating);
        this.Add(HSCommand.MoveToVial, availableThermoNeedlePosition, 0, 0);
        this.CompileCarretMovement(this._config.MaxVialDepth);
        this.Add(HSCommand.TimerStart, thermoTimer, 0, 0);
        this.CompileCarretMovement(-1.0);
      }
    }

    /// <summary>
    /// Picks the first configured thermostat position that is neither blocked for this vial nor its
    /// IncubatorNumber, and returns it minus 1, floored at 0. For positions {1,2,3}, incubator 1
    /// and BlockThermo {2}, the pick is 3 and the result is 2. If nothing is free, the result is 0.
    /// </summary>
    protected int GetAvailableThermoNeedlePosition(IHSVial vial)
    {
      int freePosition = 0;
      foreach (int position in this._config.UseThermostatPositions)
      {
        if (!((IEnumerable<int>) vial.BlockThermo).Contains<int>(position) && position != vial.IncubatorNumber)
        {
          freePosition = position;
          break;
        }
      }
      return Math.Max(freePosition - 1, 0);
    }

    /// <summary>
    /// Lowers into the vial at the incubator. If Count &gt; 0, a cycle repeated Count times
    /// aspirates the washing volume at the stage speed, waits, and pushes back to 0 at the safe
    /// speed for MaxSpeed. The injection volume is then drawn, followed by a wait and a raise.
    /// </summary>
    protected void CompileSampling(AS3DUMethod method, IHSVial vial)
    {
      Sampling sampling = method.Sampling;
      this.CompileMoveToIncubator(vial);
      this.CompileCarretMovement(method.CommonParameters.VialDepth);
      int speed = sampling.Speed;
      double delay = sampling.Delay/60.0;
      double volume = sampling.Volume;
      int count = sampling.Count;
      if (count > 0)
      {
        double sampleWashingVolume = this._config.Syringe.GetSampleWashingVolume(volume);
        this.BeginCycle();
        this.CompilePistonMovement(sampleWashingVolume, speed);
        this.CompileDelay(delay, 0);
        this.CompilePistonMovement(0.0, (ushort) this._config.Syringe.GetSafeSpeed(sampleWashingVolume, (double) this._config.Syringe.MaxSpeed));
        this.CompileDelay(delay, 0);
        this.EndCycle(count);
      }
      // When a big injection is active, each draw takes only its share, because sampling is
      // replayed before each repeat: volume 6 with 3 injections draws 2.
      double injectionVolume = method.InjectionBig.IsActive ? volume / (double) method.InjectionBig.CountInjection : volume;
      this.CompilePistonMovement(injectionVolume, speed);
      this.CompileDelay(delay, 0);
      this.CompileCarretMovement(-1.0);
    }

    /// <summary>
    /// Builds layered draws as absolute piston targets accumulating from startVolume, with only the
    /// middle portion drawn while the carriage is lowered to depth. With start 0, up 1, mid 2 and
    /// down 0.5, the targets are 1, 3 and 3.5. A zero part skips its move but leaves the running
    /// total unchanged. Delay arrives in raw units and is divided by 60 here.
    /// </summary>
    private void MakeSamplingSandwich(IHSVial vial, Action moveAction, double delay, double depth, int speed, double upVolume, double midVolume, double downVolume, double startVolume = 0.0)
    {
      moveAction();
      double upTarget = startVolume + upVolume;
      if (upVolume > 0.0)
        this.CompilePistonMovement(upTarget, speed);
      double midTarget = upTarget + midVolume;
      if (midVolume > 0.0)
      {
        this.CompileCarretMovement(depth);
        this.CompilePistonMovement(midTarget, speed);
        this.CompileDelay(delay/60.0, 0);
        this.CompileCarretMovement(-1.0);
      }
      double downTarget = midTarget + downVolume;
      if (downVolume > 0.0)
        this.CompilePistonMovement(downTarget, speed);
      this.CompileDelay(delay/60.0, 0);
    }

    protected void CompileSamplingSandwich(AS3DUMethod method, IHSVial vial, SamplingSandwich sampling)
    {
      this.MakeSamplingSandwich(vial, () => this.CompileMoveToIncubator(vial), sampling.Delay, method.CommonParameters.VialDepth, sampling.Speed, sampling.VolumeUp, sampling.Volume, sampling.VolumeDown, 0.0);
    }

    protected void CompileSamplingSandwichWithSolvent(AS3DUMethod method, IHSVial vial, SamplingSandwichWithSolvent sampling)
    {
      // First pass at the solvent vial: up layer, solvent, then mid layer.
      this.MakeSamplingSandwich(vial, () => this.CompileMoveToVial((int) this.GetVialCode(sampling.SolventVial)), sampling.Delay, this.GetSolventVialDepth(method), sampling.Speed, sampling.VolumeUp, sampling.SolventVolume, sampling.VolumeMid, 0.0);
      // Second pass starts where the first ended, for example 1 + 2 + 0.5 = 3.5, and adds sample
      // and the down layer with no new up layer.
      this.MakeSamplingSandwich(vial, () => this.CompileMoveToIncubator(vial), sampling.Delay, method.CommonParameters.VialDepth, sampling.Speed, 0.0, sampling.Volume, sampling.VolumeDown, sampling.VolumeUp + sampling.SolventVolume + sampling.VolumeMid);
    }

    protected void CompileSamplingSandwichWithStandart(AS3DUMethod method, IHSVial vial, SamplingSandwichWithStandart sampling)
    {
      // The standard vial is a plain vial number and is sampled at the method's VialDepth, not at
      // the solvent depth.
      this.MakeSamplingSandwich(vial, () => this.CompileMoveToVial(sampling.StandartVial), sampling.Delay, method.CommonParameters.VialDepth, sampling.Speed, sampling.VolumeUp, sampling.StandartVolume, sampling.VolumeMid, 0.0);
      this.MakeSamplingSandwich(vial, () => this.CompileMoveToIncubator(vial), sampling.Delay, method.CommonParameters.VialDepth, sampling.Speed, 0.0, sampling.Volume, sampling.VolumeDown, sampling.VolumeUp + sampling.StandartVolume + sampling.VolumeMid);
    }

    /// <summary>
    /// Builds an InjectionHS from the method's EvaporatorDepth (truncated to int) and the stage's
    /// times and speed. This is wrapped in an AS3DUThermoEnterProbe carrying the converters, the
    /// repeat flag and the config's HardwareStart. speedToInt is passed as the probe's volumeSpeed
    /// converter.
    /// </summary>
    protected void CompileInjection(AS3DUMethod method, IHSVial vial, Injection injection, int evaporatorNumber, bool repeatStart)
    {
      var injectionHs = new InjectionHS();
      injectionHs.EvaporatorDepth = (int) method.CommonParameters.EvaporatorDepth;
      injectionHs.WarmTimeBefore = injection.TimeBefore;
      injectionHs.WarmTimeAfter = injection.TimeAfter;
      injectionHs.Speed = (double) injection.Speed;
      var hsEnterProbe = (HSEnterProbe)(new AS3DUThermoEnterProbe((object)
        vial, injectionHs, evaporatorNumber,
        vial.StartChannel,
        this.carretSteps,
        this.speedToInt,
        (Func<double, int>)(a => this.Sec2HSTime(a)),
        repeatStart)
        {
        HardwareStart = this._config.HardwareStart
      });
      this.GetProgramElements().Add((HSElement) hsEnterProbe);
    }

    /// <summary>
    /// The first injection is non-repeat. Then CountInjection - 1 repeats each wait Delay/60,
    /// replay sampling and inject with repeatStart true. CountInjection 3 gives one first injection
    /// plus a cycle run twice, while 1 or less stops after the first.
    /// </summary>
    protected void CompileInjectionBig(AS3DUMethod method, IHSVial vial, Action samplingStage)
    {
      AS3DUInjectionBig injection = method.InjectionBig as AS3DUInjectionBig;
      this.CompileInjection(method, vial, (Injection) injection, vial.EvaporatorNumber, false);
      int repeatCount = injection.CountInjection - 1;
      if (repeatCount <= 0)
        return;
      this.BeginCycle();
      this.CompileDelay(injection.Delay/60.0, 0);
      samplingStage();
      this.CompileInjection(method, vial, (Injection) injection, vial.EvaporatorNumber, true);
      this.EndCycle(repeatCount);
    }
  }
}
