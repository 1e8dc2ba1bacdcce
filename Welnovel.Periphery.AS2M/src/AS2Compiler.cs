/*
 * Turns an ordered list of autosampler method stages into a byte program by driving a generic
 * compiler: Compile resets per-run state, opens a sequence, walks the active stages and sends each
 * one by type to a Compile* method, then returns the compiler's Finish output. Before a stage
 * emits commands, SetCompilerStage announces its stage number and records it in _prevStage. That
 * record lets later wash stages be relabelled and tells Compile whether anything was emitted. Wash
 * and sampling stages are also kept as delegates, so injection cycles and ExecuteWashStage can
 * replay the same motion sequence later. Vial letters and numbers become numeric cassette codes
 * through GetVialCode, and volumes, speeds and depths come from AS2Config and the latest
 * CommonParameters stage.
 */
namespace Welnovel.Periphery.AS2M
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Periphery.AS2M.Properties;
    using Welnovel.Periphery.ASCommon;
    using Welnovel.PeripheryPlugin.Common;

    /// <summary>
    /// Dispatch lives in Compile while the individual steps are virtual, so a derived class can
    /// replace single steps. The fields below hold state for one Compile call only.
    /// </summary>
    public class AS2Compiler<T> : object where T : Welnovel.Periphery.ASCommon.IASCompiler
    { 
        /// <summary>
        /// Last stage number sent to the compiler. Compile resets it to zero, and Compile checks it
        /// at the end to choose between Finish and an empty result.
        /// </summary>
        private CompilerStages _prevStage;
        /// <summary>
        /// Vial numbers of the current Compile call, overwritten at the start of every call.
        /// </summary>
        protected ushort _sampleVial;
        protected ushort _sampleVial2;
        /// <summary>
        /// Latest CommonParameters stage seen in the list. Sampling and injection steps dereference
        /// it for vial and evaporator depths, so such a stage must come before them.
        /// </summary>
        protected CommonParameters _commonParam;
        /// <summary>
        /// Full stage list, inactive stages included, searched by GetSamplingStage and
        /// GetCountInjection.
        /// </summary>
        protected System.Collections.Generic.IEnumerable<PeripheryPlugin.Common.Stage> _stages;
        protected AS2Config _config;
        /// <summary>
        /// samplingStage binds the run's sample vial and takes no arguments, while
        /// samplingStageWithVial takes the vial as a parameter.
        /// </summary>
        protected System.Action samplingStage;
        protected System.Action<ushort> samplingStageWithVial;
        /// <summary>
        /// Wash closures take a vial argument, but only the sample wash uses it.
        /// </summary>
        protected System.Action<ushort> topWashStage;
        protected System.Action<ushort> solventWashStage;
        protected System.Action<ushort> sampleWashStage;
        protected System.Action<ushort> airWashStage;
        public AS2Compiler()
        {
        }

        /// <summary>
        /// Returns the compiler's finished program, or an empty array when no stage number was set,
        /// for example when every stage is inactive. The optional volume overrides the sampling
        /// stage's own volume for sampling draws.
        /// </summary>
        public virtual byte[] Compile(System.Collections.Generic.IEnumerable<Welnovel.PeripheryPlugin.Common.Stage> stages, AS2Config config, T compiler, int startChannel, ushort sampleVial, double? volume = default(double?), ushort sampleVial2 = 0, ushort evaporatorNumber = 0)
        {
            // The per-run state is reset here, including the wash and sampling delegates.
            this._prevStage = 0;
            this.samplingStage = null;
            this.samplingStageWithVial = null;
            this.topWashStage = null;
            this.solventWashStage = null;
            this.sampleWashStage = null;
            this.airWashStage = null;
            this._sampleVial = sampleVial;
            this._sampleVial2 = sampleVial2;
            this._config = config;
            this._stages = stages;
            // Searches all stages, inactive ones too, so a disabled sampling stage still supplies
            // the default volume.
            SamplingBase samplingBase = this.GetSamplingStage();
            // When no volume is given and the stages contain no SamplingBase, the volume is zero.
            double sampleVolume = volume ?? (samplingBase != null ? samplingBase.Volume : 0d);
            // Opens the sequence before any stage emits commands; it is paired with
            // compiler.Finish at the end.
            compiler.StartSequence(false);
            foreach (PeripheryPlugin.Common.Stage stage in stages)
            {
                // Inactive stages set no stage number and leave every delegate untouched.
                if (stage.IsActive == false)
                {
                    continue;
                }

                // IsUnknown is tested before any type test, so an unknown stage goes to
                // CompileUnknown even if its type matches a branch below.
                if (stage.IsUnknown)
                {
                    this.CompileUnknown(compiler, stage, startChannel, sampleVial, sampleVial2, sampleVolume, evaporatorNumber);
                }
                else if ((object)stage is CommonParameters)
                {
                    // Replaces any earlier CommonParameters, so later stages read the most recent
                    // one. No stage number is set for it.
                    this._commonParam = (object)stage as CommonParameters;
                    this.CompileCommonParameters(compiler, this._commonParam);
                }
                else if ((object)stage is AirWashing)
                {
                    // The stage number is set before the delegate runs so its commands fall under
                    // it. SetCompilerStage may relabel it as AfterAirWashing.
                    this.SetCompilerStage(compiler, CompilerStages.AirWashing);
                    // Stored so ExecuteWashStage can repeat the same wash later. The vial argument
                    // is ignored.
                    this.airWashStage = delegate (ushort sVial)
                    {
                        this.CompileAirWashing(compiler, (object)stage as AirWashing);
                    };
                    // Runs the wash once now; the 0 passed in has no effect on this wash.
                    this.airWashStage(0);
                }
                else if ((object)stage is TopWashing)
                {
                    this.SetCompilerStage(compiler, CompilerStages.TopWashing);
                    this.topWashStage = delegate (ushort sVial)
                    {
                        this.CompileTopWashing(compiler, (object)stage as TopWashing);
                    };
                    this.topWashStage(0);
                }
                else if ((object)stage is SolventWashing)
                {
                    this.SetCompilerStage(compiler, CompilerStages.SolventWashing);
                    this.solventWashStage = delegate (ushort sVial)
                    {
                        this.CompileSolventWashing(compiler, (object)stage as SolventWashing);
                    };
                    this.solventWashStage(0);
                }
                else if ((object)stage is SampleWashing)
                {
                    this.SetCompilerStage(compiler, CompilerStages.SampleWashing);
                    this.sampleWashStage = delegate (ushort sVial)
                    {
                        this.CompileSampleWashing(compiler, (object)stage as SampleWashing, sVial);
                    };
                    // The first run uses the run's sample vial, while a later replay can pass a
                    // different vial.
                    this.sampleWashStage(sampleVial);
                }
                else if ((object)stage is SamplePreparationStage)
                {
                    this.SetCompilerStage(compiler, CompilerStages.SamplePreparation);
                    this.CompileSamplePreparation(compiler, (object)stage as SamplePreparationStage);
                }
                else if ((object)stage is InjectionBig)
                {
                    // InjectionBig is tested before Injection, so this order decides which branch
                    // takes a stage that matches both types.
                    this.SetCompilerStage(compiler, CompilerStages.Injection);
                    // Tries the EnterProbe-based series first. Only when that returns false does
                    // CompileInjectionBig emit the explicit motion sequence.
                    if (this.CompileInjectionBigEx(compiler, (object)stage as InjectionBig, startChannel, sampleVolume, evaporatorNumber) == false)
                    {
                        this.CompileInjectionBig(compiler, (object)stage as InjectionBig, (int)evaporatorNumber, startChannel, sampleVolume);
                    }
                }
                else if ((object)stage is Injection)
                {
                    this.SetCompilerStage(compiler, CompilerStages.Injection);
                    // evaporatorNumber is passed on as the evaporator position.
                    this.CompileInjection(compiler, (object)stage as Injection, startChannel, sampleVolume, (int)evaporatorNumber);
                }
                else if (this.samplingStage == null)
                {
                    // Only the first sampling stage is compiled as sampling; once samplingStage is
                    // set, later stages fall to the final else. The order of the type tests
                    // decides which branch takes a stage that matches several types.
                    if ((object)stage is AirSyringeSampling)
                    {
                        this.samplingStageWithVial = delegate (ushort sVial)
                        {
                            this.CompileAirSampling(compiler, (object)stage as AirSyringeSampling, sVial);
                        };
                        // The delegate is created before the stage number is set, but it only runs
                        // below, after SetCompilerStage.
                        this.SetCompilerStage(compiler, CompilerStages.Sampling);
                    }
                    else if ((object)stage is SamplingSandwichWithSolvent)
                    {
                        this.samplingStageWithVial = delegate (ushort sVial)
                        {
                            // Captures the caller's nullable volume rather than sampleVolume, so a
                            // null override lets the stage use its own volume.
                            this.CompileSamplingSandwichWithSolvent(compiler, (object)stage as SamplingSandwichWithSolvent, sVial, volume);
                        };
                        this.SetCompilerStage(compiler, CompilerStages.SamplingSandwichWithSolvent);
                    }
                    else if ((object)stage is SamplingSandwichWithStandart)
                    {
                        this.samplingStageWithVial = delegate (ushort sVial)
                        {
                            this.CompileSamplingSandwichWithStandart(compiler, (object)stage as SamplingSandwichWithStandart, sVial, volume);
                        };
                        this.SetCompilerStage(compiler, CompilerStages.SamplingSandwichWithStandard);
                    }
                    else if ((object)stage is SamplingSandwich)
                    {
                        this.samplingStageWithVial = delegate (ushort sVial)
                        {
                            this.CompileSamplingSandwich(compiler, (object)stage as SamplingSandwich, sVial, volume);
                        };
                        this.SetCompilerStage(compiler, CompilerStages.SamplingSandwich);
                    }
                    else if ((object)stage is Sampling)
                    {
                        this.samplingStageWithVial = delegate (ushort sVial)
                        {
                            this.CompileSampling(compiler, (object)stage as Sampling, sVial, volume);
                        };
                        this.SetCompilerStage(compiler, CompilerStages.Sampling);
                    }

                    // Still null means the stage matched none of the sampling types. It then goes
                    // to CompileUnknown and samplingStage stays unset.
                    if (this.samplingStageWithVial == null)
                    {
                        this.CompileUnknown(compiler, stage, startChannel, sampleVial, sampleVial2, sampleVolume, evaporatorNumber);
                    }
                    else
                    {
                        // Binds the run's sample vial so injection cycles can repeat the draw
                        // without arguments.
                        this.samplingStage = delegate
                        {
                            this.samplingStageWithVial((ushort)sampleVial);
                        };
                        this.samplingStage();
                    }
                }
                else
                {
                    // Reached by any stage not handled above once a sampling stage already exists.
                    this.CompileUnknown(compiler, stage, startChannel, sampleVial, sampleVial2, sampleVolume, evaporatorNumber);
                }
            }

            // Zero means no stage number was ever set, so Finish is not called.
            if (this._prevStage != 0)
            {
                return compiler.Finish();
            }

            return new byte[0];
        }
        /// <summary>
        /// Records and sends a stage number. Once the previous stage's numeric value is 11 or more,
        /// top, solvent and air washing are sent as their After variants, so TopWashing becomes
        /// AfterTopWashing; all other stages pass through unchanged.
        /// </summary>
        protected void SetCompilerStage(T compiler, CompilerStages stage)
        {
            if ((int)this._prevStage >= 11)
            {
                switch (stage)
                {
                    case CompilerStages.TopWashing:
                        stage = CompilerStages.AfterTopWashing;
                        break;
                    case CompilerStages.SolventWashing:
                        stage = CompilerStages.AfterSolventWashing;
                        break;
                    case CompilerStages.AirWashing:
                        stage = CompilerStages.AfterAirWashing;
                        break;
                }
            }

            // The stored value is the relabelled one, so the next call compares against it.
            this._prevStage = stage;
            compiler.SetStage((int)stage);
        }
        /// <summary>
        /// Replays the wash stages compiled so far in the fixed order top, solvent, air, sample,
        /// each under its DoubleInjection stage number. Washes never compiled are skipped, and only
        /// the sample wash uses vial.
        /// </summary>
        protected void ExecuteWashStage(T compiler, ushort vial)
        {
            if (this.topWashStage != null)
            {
                this.SetCompilerStage(compiler, CompilerStages.DoubleInjectionTopWashing);
                this.topWashStage(vial);
            }

            if (this.solventWashStage != null)
            {
                this.SetCompilerStage(compiler, CompilerStages.DoubleInjectionSolventWashing);
                this.solventWashStage(vial);
            }

            if (this.airWashStage != null)
            {
                this.SetCompilerStage(compiler, CompilerStages.DoubleInjectionAirWashing);
                this.airWashStage(vial);
            }

            if (this.sampleWashStage != null)
            {
                this.SetCompilerStage(compiler, CompilerStages.DoubleInjectionSampleWashing);
                this.sampleWashStage(vial);
            }

            return;
        }
        /// <summary>
        /// The base implementation emits nothing, so unknown and unmatched stages produce no
        /// commands unless a derived class overrides this.
        /// </summary>
        protected virtual void CompileUnknown(T compiler, PeripheryPlugin.Common.Stage stage, int channelStart, ushort sampleVial, ushort sampleVial2, double sampleVolume, ushort evaporatorNumber = 0)
        { 
            return;
        }
        /// <summary>
        /// Returns the first stage that is a SamplingBase, whether active or not, or null when
        /// there is none.
        /// </summary>
        protected virtual SamplingBase GetSamplingStage()
        {
            return (SamplingBase)(object)System.Linq.Enumerable.FirstOrDefault<PeripheryPlugin.Common.Stage>(this._stages, delegate (PeripheryPlugin.Common.Stage a)
            {
                return (object)a is SamplingBase;
            });
        }

        /// <summary>
        /// This delay is the dwell after each draw in MakeWashing. It is zero when no sampling
        /// stage exists.
        /// </summary>
        protected double GetSamplingStageDelay()
        {
            SamplingBase samplingBase = this.GetSamplingStage();
            if (samplingBase != null)
            {
                return samplingBase.Delay;
            }

            return 0d;
        }

        /// <summary>
        /// Maps only A, B and C to fixed codes. Any other value throws a PeripheryException that
        /// carries the value's name as its parameter.
        /// </summary>
        protected virtual ushort GetVialCode(SpecialVials specialVials)
        {
            switch (specialVials)
            {
                case SpecialVials.A:
                    return 253;

                case SpecialVials.B:
                    return 252;

                case SpecialVials.C:
                    return 251;
            }

            var exception = new PeripheryException(Resources.GetVialCode_UnacceptableVial);
            exception.Parameters = new string[] { specialVials.ToString() };
            throw exception;
        }

        /// <summary>
        /// Code used by GetSlivVial when more than one sliv vial is in use.
        /// </summary>
        protected virtual ushort GetCycleABSCode()
        {
            return 250;
        }

        /// <summary>
        /// Returns CountInjection of the first InjectionBig stage, active or not, or 1 when there
        /// is none.
        /// </summary>
        protected virtual int GetCountInjection()
        {
            var injectionBig = (InjectionBig)(object)this._stages.FirstOrDefault<PeripheryPlugin.Common.Stage>(delegate (PeripheryPlugin.Common.Stage a)
            {
                return (object)a is InjectionBig;
            });
            if (injectionBig != null)
            {
                return injectionBig.CountInjection;
            }

            return 1;
        }

        /// <summary>
        /// With a single sliv vial this returns special vial C's code; otherwise it returns the
        /// code from GetCycleABSCode.
        /// </summary>
        protected virtual ushort GetSlivVial()
        {
            if (this.UseOnlyOneSlivVial == false)
            {
                return this.GetCycleABSCode();
            }

            return this.GetVialCode(SpecialVials.C);
        }

        /// <summary>
        /// Returns a one-element array, so MoveToSliv takes its single-vial path unless an override
        /// returns more vials.
        /// </summary>
        protected virtual ushort[] GetSlivVials()
        {
            return new ushort[1] { this.GetSlivVial() };
        }

        protected virtual bool UseAllToSliv()
        {
            // Casts _commonParam to AS2M14CommonParameters; in this class it is reached only
            // through UseOnlyOneSlivVial, after the null check.
            return ((AS2M14CommonParameters)(object)this._commonParam).Use3SlivVial;
        }

        /// <summary>
        /// True when there are no common parameters, when sampling is by headspace, or when
        /// Use3SlivVial is off. The headspace test short-circuits, so UseAllToSliv is not called
        /// then.
        /// </summary>
        protected bool UseOnlyOneSlivVial
        {
            get
            {
                if (this._commonParam == null)
                {
                    return true;
                }

                return this._commonParam.SamplingType == SamplingType.ByHeadspace || this.UseAllToSliv() == false;
            }
        }
        /// <summary>
        /// In the base class common parameters emit no commands; Compile only stores them.
        /// </summary>
        public virtual void CompileCommonParameters(T compiler, CommonParameters commonParameters)
        {
            return;
        }
        /// <summary>
        /// The base top wash finishes by driving the piston fully down at minimum speed.
        /// </summary>
        public virtual void CompileTopWashing(T compiler, TopWashing topWashing)
        {
            this.TopWashingMake(compiler, topWashing, delegate
            {
                compiler.MovePistonToDownHz(this._config.MinPistonSpeed);
                return;
            });
            return;
        }

        /// <summary>
        /// Sets goal Extended for the cassette move to the sliv vial, then Compact once the
        /// carriage is lowered. The piston is moved by PP7 / PP3 rounded half away from zero (7.5
        /// gives 8), and the valve stays open for WashingTime. The caller supplies the piston-down
        /// step that runs between closing the valve and raising the carriage.
        /// </summary>
        protected void TopWashingMake(T compiler, TopWashing topWashing, System.Action moveDownAction)
        {
            compiler.SetGoal(Goal.Extended);
            this.MoveToSliv(compiler, this.GetSlivVials(), true);
            compiler.MoveCarretByDepth(this._config.SlivVialDepth, this._config.DefCarretSpeed);
            compiler.SetGoal(Goal.Compact);
            compiler.MovePistonHz((short)Math.Round((this._config.PP7 / this._config.PP3), MidpointRounding.AwayFromZero), this._config.DefPistonSpeed);
            compiler.Valve(ValveState.On);

            compiler.WaitTime(topWashing.WashingTime);

            compiler.Valve(ValveState.Off);
            moveDownAction();
            compiler.MoveCarretBySensors(SensorPosition.Up, this._config.DefCarretSpeed);
            return;
        }

        /// <summary>
        /// One vial uses the single-vial MoveCassete overload, several use the array overload.
        /// </summary>
        protected void MoveToSliv(T compiler, ushort[] vials, bool isTopWashing = false)
        {
            if (vials.Length == 1)
            {
                ushort vial = vials[0];
                compiler.MoveCassete(vial);
                return;
            }

            compiler.MoveCassete(vials);
        }

        public virtual void CompileSolventWashing(T compiler, SolventWashing solventWashing)
        {
            double volume = solventWashing.Volume;
            int count = solventWashing.Count;

            // Nothing is emitted when the volume is zero within double.Epsilon, when count is
            // zero, or when no wash vials are listed.
            if (Utils.IsSame(volume, 0d, double.Epsilon) || count == 0 || PeriperyUtils.IsEmpty(solventWashing.WashVials))
            {
                return;
            }

            // Runs one full MakeWashing cycle per listed wash vial, in list order.
            foreach (SpecialVials washVial in solventWashing.WashVials)
            {
                this.MakeWashing(compiler, this.GetVialCode(washVial), this.GetSlivVials(), volume, count, solventWashing.Speed, this.GetSolventVialDepth(), solventWashing.SamplingSpeed);
            }
        }
        /// <summary>
        /// A configured solvent depth wins, clamped to MaxSolventVialDepth (40 with a maximum of 35
        /// gives 35). Without one, the common vial depth is used, or MaxVialDepth when there are no
        /// common parameters.
        /// </summary>
        protected double GetSolventVialDepth()
        {
            if (this._config.SolventVialDepth.HasValue == false)
            {
                if (this._commonParam != null)
                {
                    return this._commonParam.VialDepth;
                }

                return this._config.MaxVialDepth;
            }

            double depth = (double)this._config.SolventVialDepth.Value;
            if (depth > this._config.MaxSolventVialDepth)
            {
                return this._config.MaxSolventVialDepth;
            }

            return depth;
        }

        public virtual void CompileAirWashing(T compiler, AirWashing airWashing)
        {
            double volume = airWashing.Volume;
            int count = airWashing.Count;
            int speed = airWashing.Speed;
            if (Utils.IsSame(volume, 0d, double.Epsilon) || count == 0)
            {
                return;
            }

            // The cassette moves to the sliv vial, and the draw and push happen there.
            ushort slivVial = this.GetSlivVial();
            compiler.MoveCassete(slivVial);
            // Cycle markers are emitted only for a count above 1, so a count of 1 gives one draw
            // and push with no cycle.
            if (count > 1)
            {
                compiler.BeginCycle(count);
            }

            compiler.MovePistonByVolume(volume, speed);
            compiler.MovePistonToDown(speed);
            if (count > 1)
            {
                compiler.EndCycle(count);
            }
        }

        public virtual void CompileSampleWashing(T compiler, SampleWashing sampleWashing, ushort sampleVial)
        {
            // A count of zero emits nothing.
            if (sampleWashing.Count == 0)
            {
                return;
            }

            // The volume passes through the syringe's GetSampleWashingVolume, and the depth falls
            // back to MaxVialDepth without common parameters.
            this.MakeWashing(compiler, sampleVial, this.GetSlivVials(), this._config.Syringe.GetSampleWashingVolume(sampleWashing.Volume), sampleWashing.Count, sampleWashing.Speed, (this._commonParam == null) ? this._config.MaxVialDepth : this._commonParam.VialDepth, sampleWashing.SamplingSpeed);
        }
        /// <summary>
        /// Each pass draws at the wash vial, waits the sampling delay, moves to the sliv vial and
        /// empties the syringe. BeginCycle and EndCycle wrap the body, so count is the repeat
        /// count.
        /// </summary>
        protected virtual void MakeWashing(T compiler, ushort vial, ushort[] sliv, double volume, int count, int speedDown, double depth, int? speedUp = default(int?), double? maxVolume = default(double?))
        {
            double delay = this.GetSamplingStageDelay();
            double safeVolume = this._config.Syringe.GetSafeVolume();
            compiler.BeginCycle(count);
            ushort washVial = vial;
            compiler.MoveCassete(washVial);
            compiler.MoveCarretByDepth(depth, this._config.MaxCarretSpeed);
            // A null speedUp draws at the default Hz piston speed; otherwise the draw uses
            // speedUp.
            if (speedUp.HasValue == false)
            {
                compiler.MovePistonByVolumeHz(volume, this._config.DefPistonSpeed);
            }
            else
            {
                compiler.MovePistonByVolume(volume, speedUp.Value);
            }

            compiler.WaitTime(delay);
            compiler.MoveCarretBySensors(SensorPosition.Up, this._config.DefCarretSpeed);
            compiler.SetGoal(Goal.Extended);
            this.MoveToSliv(compiler, sliv);
            compiler.MoveCarretByDepth(this._config.SlivVialDepth, this._config.DefCarretSpeed);
            compiler.SetGoal(Goal.Compact);
            // For speedDown above 1, a volume above the syringe's safe volume first moves
            // safeVolume at minimum speed, then the rest is pushed at speedDown. Otherwise
            // everything is pushed at minimum speed.
            if (speedDown > 1)
            {
                if (volume > safeVolume)
                {
                    compiler.MovePistonByVolumeHz(safeVolume, this._config.MinPistonSpeed);
                }

                compiler.MovePistonToDown(speedDown);
            }
            else
            {
                compiler.MovePistonToDownHz(this._config.MinPistonSpeed);
            }

            compiler.MoveCarretBySensors(SensorPosition.Up, this._config.DefCarretSpeed);
            compiler.EndCycle(count);
            return;
        }

        /// <summary>
        /// Uses the stage's own volume, speed and delay and ignores any caller override. It needs
        /// _commonParam for the vial depth.
        /// </summary>
        protected virtual void CompileAirSampling(T compiler, AirSyringeSampling sampling, ushort sampleVial)
        {
            ushort vial = sampleVial;
            compiler.MoveCassete(vial);
            compiler.MoveCarretByDepth(this._commonParam.VialDepth, this._config.MaxCarretSpeed);
            compiler.MovePistonByVolume((sampling).Volume, (sampling).Speed);
            compiler.WaitTime((sampling).Delay);
            compiler.MoveCarretBySensors(SensorPosition.Up, this._config.DefCarretSpeed);
            return;
        }

        /// <summary>
        /// An optional rinse cycle of sampling.Count passes runs first, each drawing and expelling
        /// the wash volume; the final draw follows.
        /// </summary>
        protected virtual void CompileSampling(T compiler, Sampling sampling, ushort sampleVial, double? volume)
        {
            ushort vial = sampleVial;
            compiler.MoveCassete(vial);
            compiler.MoveCarretByDepth(this._commonParam.VialDepth, this._config.MaxCarretSpeed);
            int speed = (sampling).Speed;
            if (sampling.Count > 0)
            {
                compiler.BeginCycle(sampling.Count);
                double washVolume = this._config.Syringe.GetSampleWashingVolume(volume ?? (sampling).Volume);
                compiler.MovePistonByVolume(washVolume, speed);
                compiler.WaitTime((sampling).Delay);
                // For an air syringe the wash volume is expelled at GetSafeSpeed for the stage
                // speed, cast through ushort.
                if (this._config.Syringe.IsAirSyringe)
                {
                    compiler.MovePistonToDown((int)(ushort)this._config.Syringe.GetSafeSpeed(washVolume, (double)speed));
                }
                else
                {
                    // Otherwise any excess above the safe volume moves slowly first, then the rest
                    // is pushed at GetSafeSpeed against the syringe's maximum speed.
                    double safeVolume = this._config.Syringe.GetSafeVolume();
                    if (washVolume > safeVolume)
                    {
                        compiler.MovePistonByVolumeHz(safeVolume, this._config.MinPistonSpeed);
                    }

                    compiler.MovePistonToDown((int)(ushort)this._config.Syringe.GetSafeSpeed(washVolume, (double)this._config.Syringe.MaxSpeed));
                }

                compiler.EndCycle(sampling.Count);
            }

            // Division binds tighter than ??, so an override volume is drawn whole while the stage
            // volume is split across injections: Volume 3 with CountInjection 3 draws 1.
            compiler.MovePistonByVolume(volume ?? (sampling).Volume / this.GetCountInjection(), (sampling).Speed);
            compiler.WaitTime((sampling).Delay);
            compiler.MoveCarretBySensors(SensorPosition.Up, this._config.DefCarretSpeed);
            return;
        }

        /// <summary>
        /// Draws up to three layers from one vial. The up and down layers are drawn without
        /// lowering the carriage, and the mid layer with the needle at depth. Each piston move gets
        /// the running total from startVolume: start 0, up 1, mid 2, down 0.5 gives targets 1, 3
        /// and 3.5. A zero layer is skipped.
        /// </summary>
        protected virtual void CompileSamplingSandwich(T compiler, ushort vial, double depth, int speed, double upVolume, double midVolume, double downVolume, double startVolume = 0d, PositionPurpose? positionPurpose = default(PositionPurpose?))
        {
            compiler.MoveCassete(vial, positionPurpose);
            double totalVolume = startVolume + upVolume;
            if (upVolume > 0d)
            {
                compiler.MovePistonByVolume(totalVolume, speed);
            }

            totalVolume = totalVolume + midVolume;
            if (midVolume > 0d)
            {
                compiler.MoveCarretByDepth(depth, this._config.MaxCarretSpeed);
                compiler.MovePistonByVolume(totalVolume, speed);
                compiler.Wait(this._config.DefWaitTime);
                compiler.MoveCarretBySensors(SensorPosition.Up, this._config.DefCarretSpeed);
            }

            totalVolume = totalVolume + downVolume;
            if (downVolume > 0d)
            {
                compiler.MovePistonByVolume(totalVolume, speed);
            }

            compiler.Wait(this._config.DefWaitTime);
            return;
        }

        protected virtual void CompileSamplingSandwich(T compiler, SamplingSandwich samplingSandwich, ushort sampleVial, double? volume)
        {
            // The mid layer is the sample itself, using the caller's volume or the stage's Volume.
            this.CompileSamplingSandwich(compiler, sampleVial, this._commonParam.VialDepth, (samplingSandwich).Speed, (samplingSandwich).VolumeUp, volume ?? (samplingSandwich).Volume, (samplingSandwich).VolumeDown, 0d);
            return;
        }

        protected virtual void CompileSamplingSandwichWithSolvent(T compiler, SamplingSandwichWithSolvent sampling, ushort sampleVial, double? volume)
        {
            // The first pass takes the up layer, then solvent at solvent depth as the mid layer,
            // then VolumeMid as the down layer.
            this.CompileSamplingSandwich(compiler, this.GetVialCode(sampling.SolventVial), this.GetSolventVialDepth(), (sampling).Speed, (sampling).VolumeUp, sampling.SolventVolume, (sampling).VolumeMid, 0d);
            // The second pass starts its total at VolumeUp + SolventVolume + VolumeMid with no up
            // layer: 1 + 2 + 0.5 places the sample target at 3.5 plus the sample volume.
            this.CompileSamplingSandwich(compiler, sampleVial, this._commonParam.VialDepth, (sampling).Speed, 0d, volume ?? (sampling).Volume, (sampling).VolumeDown, (sampling).VolumeUp + sampling.SolventVolume + (sampling).VolumeMid);
            return;
        }

        protected virtual void CompileSamplingSandwichWithStandart(T compiler, SamplingSandwichWithStandart sampling, ushort sampleVial, double? volume)
        {
            // Same two-pass scheme with the standard vial number cast directly to ushort and both
            // passes at the common vial depth, tagged Standard and then Sample.
            this.CompileSamplingSandwich(compiler, (ushort)sampling.StandartVial, this._commonParam.VialDepth, (sampling).Speed, (sampling).VolumeUp, sampling.StandartVolume, (sampling).VolumeMid, 0d, PositionPurpose.Standard);
            this.CompileSamplingSandwich(compiler, sampleVial, this._commonParam.VialDepth, (sampling).Speed, 0d, volume ?? (sampling).Volume, (sampling).VolumeDown, (sampling).VolumeUp + sampling.StandartVolume + (sampling).VolumeMid, PositionPurpose.Sample);
            return;
        }

        /// <summary>
        /// StartGC is sent only when sendStart is true, so repeated injections in a series do not
        /// restart it.
        /// </summary>
        protected virtual void CompileInjection(T compiler, int evaporatorNumber, int startChannel, bool sendStart, int speed, double timeBefore, double timeAfter, double sampleVolume)
        { 
            compiler.MoveToEvaporator((byte)evaporatorNumber);
            if (sendStart)
            {
                compiler.StartGC(startChannel);
            }

            compiler.MoveCarretByEvaporatorDepth(this._commonParam.EvaporatorDepth, this._config.MaxEvaporatorDepth, this._config.MaxCarretSpeed);
            compiler.WaitTime(timeBefore);
            double criticalVolume = this._config.Syringe.CriticalVolume;
            // With critical volume 2, a sample of 5 first moves 2 at minimum speed before the push
            // at speed; a sample of 1.5 skips that slow step.
            if (sampleVolume > criticalVolume)
            {
                compiler.MovePistonByVolumeHz(criticalVolume, this._config.MinPistonSpeed);
            }

            compiler.MovePistonToDown(speed);
            compiler.WaitTime(timeAfter);
            compiler.MoveCarretBySensors(SensorPosition.Up, this._config.MaxCarretSpeed);
            return;
        }

        protected void CompileInjection(T compiler, Injection injection, int startChannel, double sampleVolume, int evaporatorPosition = 0)
        {
            // Lets the compiler handle the whole injection through EnterProbe. Only when that
            // returns false is the explicit sequence emitted, with the GC start.
            if (compiler.EnterProbe(this._commonParam.EvaporatorDepth, (injection).Speed, (injection).TimeBefore, (injection).TimeAfter, startChannel, sampleVolume, evaporatorPosition) == false)
            {
                this.CompileInjection(compiler, evaporatorPosition, startChannel, true, (injection).Speed, (injection).TimeBefore, (injection).TimeAfter, sampleVolume);
            }
        }

        /// <summary>
        /// Returns false when EnterProbe declines, and Compile then falls back to
        /// CompileInjectionBig. Otherwise CountInjection 3 gives one injection plus a cycle of 2,
        /// each pass waiting Delay, replaying the sampling delegate set by an earlier sampling
        /// stage, and probing again.
        /// </summary>
        protected bool CompileInjectionBigEx(T compiler, InjectionBig injection, int startChannel, double sampleVolume, int evaporatorPosition = 0)
        {
            if (compiler.EnterProbe(this._commonParam.EvaporatorDepth, (injection).Speed, (injection).TimeBefore, (injection).TimeAfter, startChannel, sampleVolume, evaporatorPosition) == false)
            {
                return false;
            }

            int cycleCount = injection.CountInjection - 1;
            if (cycleCount > 0)
            {
                compiler.BeginCycle(cycleCount);
                compiler.WaitTime((injection).Delay);
                this.samplingStage();
                compiler.EnterProbe(this._commonParam.EvaporatorDepth, (injection).Speed, (injection).TimeBefore, (injection).TimeAfter, startChannel, sampleVolume, evaporatorPosition);
                compiler.EndCycle(cycleCount);
            }

            return true;
        }

        protected void CompileInjectionBig(T compiler, InjectionBig injection, int evaporatorNumber, int startChannel, double sampleVolume)
        {
            // Same series as CompileInjectionBigEx but built from explicit moves; only the first
            // injection starts the GC.
            this.CompileInjection(compiler, evaporatorNumber, startChannel, true, (injection).Speed, (injection).TimeBefore, (injection).TimeAfter, sampleVolume);
            int cycleCount = injection.CountInjection - 1;
            if (cycleCount > 0)
            {
                compiler.BeginCycle(cycleCount);
                compiler.WaitTime((injection).Delay);
                this.samplingStage();
                this.CompileInjection(compiler, evaporatorNumber, startChannel, false, (injection).Speed, (injection).TimeBefore, (injection).TimeAfter, sampleVolume);
                compiler.EndCycle(cycleCount);
            }
        }

        protected virtual void CompileSamplePreparation(T compiler, SamplePreparationStage samplePreparation)
        {
            // Sets the stage number directly rather than through SetCompilerStage, so this call
            // does not change _prevStage.
            compiler.SetStage((int)CompilerStages.SamplePreparation);
            // A negative delay is clamped to zero before the parts are compiled in list order.
            double delay = System.Math.Max(samplePreparation.Delay, 0d);
            foreach (SamplePreparationPart part in samplePreparation.Parts)
            {
                this.CompileSamplePreparationPart(compiler, part, delay);
            }
        }

        protected virtual void CompileSamplePreparationPart(T compiler, SamplePreparationPart part, double delay)
        {
            ushort source = this.GetVialCode(part.From);
            ushort dest = this.GetVialCode(part.To);
            double volume = part.Volume;
            ISyringe syringe = this._config.Syringe;
            // Parts are skipped when either vial code is 0, the codes are equal, or the volume is
            // zero.
            if (source == 0 || dest == 0 || source == dest || Utils.IsSame(volume, 0d, double.Epsilon))
            {
                return;
            }

            // A negative volume reverses direction, moving its absolute value from To to From.
            if (volume < 0d)
            {
                ushort swap = source;
                source = dest;
                dest = swap;
                volume = -volume;
            }

            // Moves the volume in CriticalVolume portions plus a remainder: 2.5 with critical 1
            // gives a cycle of 2 transfers of 1, then one transfer of 0.5. An exact multiple
            // leaves a zero remainder, which CompileTransferSample skips.
            double portion = syringe.CriticalVolume;
            int cycleCount = (int)(volume / portion);
            if (cycleCount > 0)
            {
                compiler.BeginCycle(cycleCount);
                this.CompileTransferSample(compiler, source, dest, portion, delay);
                compiler.EndCycle(cycleCount);
            }

            portion = volume - cycleCount * portion;
            this.CompileTransferSample(compiler, source, dest, portion, delay);
            // Every part that is not skipped ends with the cassette at position 0.
            compiler.MoveCassete(0);
            return;
        }

        /// <summary>
        /// Draws at maximum vial depth in the source, waits delay, then dispenses at minimum vial
        /// depth in the destination by driving the piston fully down.
        /// </summary>
        private void CompileTransferSample(T compiler, ushort source, ushort dest, double volume, double delay)
        {
            if (Utils.IsSame(volume, 0d, double.Epsilon))
            {
                return;
            }

            ushort sourceVial = source;
            compiler.MoveCassete(sourceVial);
            compiler.MoveCarretByDepth(this._config.MaxVialDepth, this._config.DefCarretSpeed);
            compiler.MovePistonByVolumeHz(volume, this._config.DefPistonSpeed);
            compiler.WaitTime(delay);
            compiler.MoveCarretBySensors(SensorPosition.Up, this._config.DefCarretSpeed);
            ushort destVial = dest;
            compiler.MoveCassete(destVial);
            compiler.MoveCarretByDepth(this._config.MinVialDepth, this._config.DefCarretSpeed);
            compiler.MovePistonToDownHz(this._config.DefPistonSpeed);
            compiler.MoveCarretBySensors(SensorPosition.Up, this._config.DefCarretSpeed);
            return;
        }

        /// <summary>
        /// Null or empty gives 0. "A" to "D" go through the virtual SpecialVials overload, so
        /// overrides apply. Any other text must parse as a ushort: "12" gives 12, while "abc" or
        /// "70000" gives 0.
        /// </summary>
        public ushort GetVialCode(string value)
        {
            if (string.IsNullOrEmpty(value) == true)
            {
                return 0;
            }

            switch (value)
            {
                case ("A"):
                    {
                        return this.GetVialCode(SpecialVials.A);
                    }

                case ("B"):
                    {
                        return this.GetVialCode(SpecialVials.B);
                    }

                case ("C"):
                    {
                        return this.GetVialCode(SpecialVials.C);
                    }

                case ("D"):
                    {
                        return this.GetVialCode(SpecialVials.D);
                    }
            }

            ushort vialNumber;
            if (ushort.TryParse(value, out vialNumber))
            {
                return vialNumber;
            }

            return 0;
        }
    }
}
