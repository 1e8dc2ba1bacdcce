/*
 * Turns autosampler method stages into a command sequence on an IASCompiler, overriding the base
 * compilation steps for a tray with fixed service cells. Solvent washing and sample washing both
 * end in MakeWashing, which emits a repeated cycle: move the cassette to a vial, lower the
 * carriage, draw liquid, raise it, move to a drain cell and expel. CompileCommonParameters reads
 * _sampleVial and _stages, so these must be set before it is called, and it emits one check visit
 * per distinct vial. Service cell codes come from fixed switch tables, and the drain cell array is
 * built once and cached in _slivVials.
 */
using System;
using System.Collections.Generic;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.AS2M.Properties;

namespace Welnovel.Periphery.AS2M24{
    /// <summary>
    /// Компилятор команд расширенного автосемплера.
    /// </summary>
    public class AS24Compiler : AS2Compiler<IASCompiler> {
        /// <summary>
        /// Filled by GetSlivVials on its first call; later calls return the same array instance.
        /// </summary>
        private ushort[] _slivVials;

        #region Компиляция общих параметров
        /// <summary>
        /// Скомпилировать общие параметры.
        /// </summary>
        /// <param name="compiler">Компилятор.</param>
        /// <param name="commonParameters">Общие параметры.</param>
        public override void CompileCommonParameters(ASCommon.IASCompiler compiler, CommonParameters commonParameters) {
            // Emits nothing when the parameters are not the extended type or when checking is
            // disabled.
            var par = commonParameters as AS24CommonParameters;
            if (par == null) return;
            var vialCheck = par.VialCheck;
            if (vialCheck == VialCheck.Disable) return;
            // The sample vial always comes first, and AddToList keeps each code once, so a cell
            // shared by several stages is visited only once.
            var vials = new List<ushort> {_sampleVial};
            foreach (var stage in _stages) {
                if (!stage.IsActive) continue;
                // Wash and solvent vials are collected only for modes ordered above SampleOnly,
                // while standard vials below are collected for any enabled mode. This relies on
                // the enum's value order.
                if (vialCheck > VialCheck.SampleOnly) {
                    var washing = stage as SolventWashing;
                    if (washing != null)
                        foreach (var washVial in washing.WashVials)
                            AddToList(vials, GetVialCode(washVial));
                    var sampligWithSolvent = stage as SamplingSandwichWithSolvent;
                    if (sampligWithSolvent != null)
                        AddToList(vials, GetVialCode(sampligWithSolvent.SolventVial));
                }
                var sampligWithStandart = stage as SamplingSandwichWithStandart;
                if (sampligWithStandart != null)
                    AddToList(vials, (ushort) sampligWithStandart.StandartVial);
            }
            // Vials are visited in insertion order: the cassette moves to each one, then the
            // carriage moves to the Wash_1 and then the Wash_2 sensor position at speed 9.
            foreach (var vial in vials) {
                compiler.MoveCassete(vial);
                compiler.MoveCarretBySensors(SensorPosition.Wash_1, 9);
                compiler.MoveCarretBySensors(SensorPosition.Wash_2, 9);
            }
        }
        #endregion

        #region Компиляция Промывки иглы шприца
        /// <summary>
        /// Draws the safe volume at minimum piston speed, then drives the piston fully down at the
        /// syringe's maximum speed for that volume. TopWashingMake controls where and how often
        /// this runs.
        /// </summary>
        public override void CompileTopWashing(IASCompiler compiler, TopWashing topWashing) {
            TopWashingMake(compiler, topWashing, () => {
                double safeVolume = _config.Syringe.GetSafeVolume();
                compiler.MovePistonByVolumeHz(safeVolume, _config.MinPistonSpeed);
                compiler.MovePistonToDown(_config.Syringe.GetMaxSpeed(safeVolume));
            });
        }
        #endregion
        #region Компиляция Промывки растворителем
        /// <summary>
        /// The cast throws InvalidCastException for a stage that is not AS24SolventWashing. Each
        /// solvent uses its own volume and count, and the stroke volume is the larger of volume and
        /// fill volume. For example, VolumeA 5 and FillVolumeA 8 gives 8.
        /// </summary>
        public override void CompileSolventWashing(IASCompiler compiler, SolventWashing solventWashing) {
            var par = (AS24SolventWashing) solventWashing;
            switch (par.AS24WashVials){
                case AS24SolventVials.A:
                    MakeWashing(compiler, GetSolventVialCode(AS24SolventVials.A), GetSlivVials(),
                                par.VolumeA, par.CountA, solventWashing.Speed, GetSolventVialDepth(),
                                par.SamplingSpeed, Math.Max(par.VolumeA, par.FillVolumeA));
                    break;
                case AS24SolventVials.B:
                    MakeWashing(compiler, GetSolventVialCode(AS24SolventVials.B), GetSlivVials(),
                                par.VolumeB, par.CountB, solventWashing.Speed, GetSolventVialDepth(),
                                par.SamplingSpeed, Math.Max(par.VolumeB, par.FillVolumeB));
                    break;
            }
            // The switch has no case for A_B, so this value reaches here and runs solvent A first,
            // then solvent B.
            if (par.AS24WashVials == AS24SolventVials.A_B) {
                MakeWashing(compiler, GetSolventVialCode(AS24SolventVials.A), GetSlivVials(),
                            par.VolumeA, par.CountA, solventWashing.Speed, GetSolventVialDepth(),
                            par.SamplingSpeed, Math.Max(par.VolumeA, par.FillVolumeA));

                MakeWashing(compiler, GetSolventVialCode(AS24SolventVials.B), GetSlivVials(),
                            par.VolumeB, par.CountB, solventWashing.Speed, GetSolventVialDepth(),
                            par.SamplingSpeed, Math.Max(par.VolumeB, par.FillVolumeB));
            }
        }
        #endregion

        #region Компиляция Промывки пробоотборочной иглы
        public override void CompileSampleWashing(IASCompiler compiler, SampleWashing sampleWashing, ushort sampleVial) {
            // A zero count emits no commands at all, not even the cassette move.
            if (sampleWashing.Count == 0) return;
            // Depth comes from the common parameters when they are present, otherwise from the
            // configured maximum vial depth.
            MakeWashing(compiler, sampleVial, GetSlivVials(), sampleWashing.Volume,
                sampleWashing.Count, sampleWashing.Speed, _commonParam != null ? _commonParam.VialDepth : _config.MaxVialDepth,
                ((AS24SampleWashing) sampleWashing).SamplingSpeed, Math.Max(((AS24SampleWashing) sampleWashing).FillVolume, sampleWashing.Volume));
        }
        #endregion
        #region Проверка позиций регулируемого буфера
        /// <summary>
        /// Скомпилировать команду проверки правильной установки регулируемого буфера.
        /// </summary>
        /// <param name="compiler">Компилятор команд.</param>
        /// <param name="position">Позиция регулируемого буфера.</param>
        public void CompileCheckPositionAvailability(IASCompiler compiler, ushort position) {
            compiler.CheckVialPosition(position);
        }
        #endregion

        #region Внутренние макросы
        #region Макрос Промывки иглы пробоотборочного шприца
        /// <summary>
        /// Макрос промывки иглы.
        /// </summary>
        /// <param name="compiler">Компилятор команд.</param>
        /// <param name="vial">Код флакона.</param>
        /// <param name="sliv">Коды слива.</param>
        /// <param name="volume">Объем прокачки.</param>
        /// <param name="count">Количество прокачек.</param>
        /// <param name="speedDown">Скорость для наполнения.</param>
        /// <param name="depth">Глубина опускания.</param>
        /// <param name="speedUp">Скорость при забрасывании.</param>
        /// <param name="maxVolume">Объем за ход плунжера.</param>
        protected override void MakeWashing(IASCompiler compiler, ushort vial, ushort[] sliv, double volume, int count,
            int speedDown, double depth, int? speedUp = null, double? maxVolume = null) {
            // The whole sequence sits between BeginCycle and EndCycle with the same count, so the
            // device repeats it count times.
            double delay = GetSamplingStageDelay();
            double safeVolume = _config.Syringe.GetSafeVolume();
            compiler.BeginCycle(count);
            compiler.MoveCassete(vial);
            compiler.MoveCarretByDepth(depth, _config.MaxCarretSpeed);
            // Without speedUp the draw uses the Hz variant at the default piston speed; otherwise
            // it uses the given speed.
            if(speedUp == null) compiler.MovePistonByVolumeHz(volume, _config.DefPistonSpeed);
            else compiler.MovePistonByVolume(volume, speedUp.Value);
            compiler.MoveCarretBySensors(SensorPosition.Wash_2, _config.DefCarretSpeed);
            // With the needle raised to Wash_2, the piston draws maxVolume, or the full syringe
            // volume when none is given.
            compiler.MovePistonByVolume(maxVolume ?? _config.Syringe.MaxVolume, (int) _config.DefPistonSpeed);
            compiler.WaitTime(delay);
            compiler.SetGoal(Goal.SampleNeedle);
            MoveToSliv(compiler, sliv, false);
            compiler.MoveCarretByDepth(_config.SlivVialDepth, _config.DefCarretSpeed);
            compiler.SetGoal(Goal.SlivNeedle);
            double criticalVolume = _config.Syringe.CriticalVolume;
            // The expel runs in up to three phases: slowly through the critical volume, then at
            // speedDown through the safe volume, then fully down at maximum speed. Each threshold
            // phase is emitted only when volume or maxVolume exceeds it, and a null maxVolume
            // compares false, so volume alone decides.
            if(volume > criticalVolume || maxVolume > criticalVolume)
                compiler.MovePistonByVolumeHz(criticalVolume, _config.MinPistonSpeed);
            if(volume > safeVolume || maxVolume > safeVolume)
                compiler.MovePistonByVolume(safeVolume, speedDown);
            compiler.MovePistonToDown(_config.Syringe.MaxSpeed);
            // Returns to Wash_2, so each repetition of the cycle ends at the same carriage
            // position.
            compiler.MoveCarretBySensors(SensorPosition.Wash_2, _config.DefCarretSpeed);
            compiler.EndCycle(count);
        }
        #endregion
        #region Макрос Выполнения пробоотбора
        /// <summary>
        /// Скомпилировать команды пробоотбора.
        /// </summary>
        /// <param name="compiler">Компилятор команд.</param>
        /// <param name="sampling">Параметры пробоотбора.</param>
        /// <param name="sampleVial">Код флакона.</param>
        protected override void CompileSampling(IASCompiler compiler, Sampling sampling, ushort sampleVial, double? volume) {
            // Reads _commonParam.VialDepth with no null check, so common parameters must be set
            // before sampling is compiled.
            compiler.MoveCassete(sampleVial);
            compiler.MoveCarretByDepth(_commonParam.VialDepth, _config.MaxCarretSpeed);
            int speed = sampling.Speed;
            // A positive count adds a pre-fill cycle that draws and expels while the needle stays
            // in the sample vial. A count of zero goes straight to the dose draw.
            if (sampling.Count > 0) {
                compiler.BeginCycle(sampling.Count);
                // The fill is clamped to syringe capacity. For example, 15 with a 10 syringe draws
                // 10.
                double fillVol = Math.Min(((AS24Sampling) sampling).FillVolume, _config.Syringe.MaxVolume);
                compiler.MovePistonByVolume(fillVol, speed);
                compiler.WaitTime(sampling.Delay);
                // Air syringes push down at a safe speed for the fill volume. Other syringes first
                // push through the safe volume at minimum speed when the fill exceeds it.
                if (_config.Syringe.IsAirSyringe)
                    compiler.MovePistonToDown((ushort)_config.Syringe.GetSafeSpeed(fillVol, speed));
                else {
                    double safeVolume = _config.Syringe.GetSafeVolume();
                    if (fillVol > safeVolume)
                        compiler.MovePistonByVolumeHz(safeVolume, _config.MinPistonSpeed);
                    compiler.MovePistonToDown((ushort)_config.Syringe.GetSafeSpeed(safeVolume, _config.Syringe.MaxSpeed));
                }
                compiler.EndCycle(sampling.Count);
            }
            // Without an explicit volume, the dose is the total volume divided by the injection
            // count. For example, 2 over 2 injections draws 1 per pass.
            compiler.MovePistonByVolume(volume ?? sampling.Volume / GetCountInjection(), sampling.Speed);
            compiler.WaitTime(sampling.Delay);
            compiler.MoveCarretBySensors(SensorPosition.Wash_2, _config.DefCarretSpeed);
        }
        #endregion
        #region Вспомогательные методы по компиляции
        /// <summary>
        /// Appends only values not already present, keeping first-seen order.
        /// </summary>
        private static void AddToList(IList<ushort> list, ushort value) {
            if (list.Contains(value)) return;
            list.Add(value);
        }
        /// <summary>
        /// Коды служебных ячеек автосемплера.
        /// </summary>
        /// <param name="specialVials">Тип служебного флакона.</param>
        /// <returns>Код ячейки на корзине.</returns>
        protected override ushort GetVialCode(SpecialVials specialVials) {
            // Any value other than the four service cells throws PeripheryException with the
            // value's name as its parameter.
            switch (specialVials) {
                case SpecialVials.Wash_1:
                    return 250;
                case SpecialVials.Wash_2:
                    return 251;
                case SpecialVials.Sliv_1:
                    return 252;
                case SpecialVials.Sliv_2:
                    return 253;
                default:
                    var ex = new PeripheryException(Resources.GetVialCode_UnacceptableVial);
                    ex.Parameters = new [] {specialVials.ToString()};
                    throw ex;
            }
        }
        /// <summary>
        /// Only A and B map to cells, and their codes equal those of Wash_1 and Wash_2. A_B throws
        /// here, which is why callers split it into separate A and B calls.
        /// </summary>
        private ushort GetSolventVialCode(AS24SolventVials solventVials) {
            switch (solventVials){
                case AS24SolventVials.A:
                    return 250;
                case AS24SolventVials.B:
                    return 251;
                default:
                    var ex = new PeripheryException(Resources.GetVialCode_UnacceptableVial);
                    ex.Parameters = new[] { solventVials.ToString() };
                    throw ex;
            }
        }
        /// <summary>
        /// Коды ячеек, используемых для слива резидуля.
        /// </summary>
        /// <returns>Массив кодов.</returns>
        protected override ushort[] GetSlivVials() {
            // Built on the first call from the Sliv_1 and Sliv_2 codes, 252 and 253, and reused
            // afterwards.
            return _slivVials ?? (_slivVials = new []{
                GetVialCode(SpecialVials.Sliv_1),
                GetVialCode(SpecialVials.Sliv_2)
            });
        }
        /// <summary>
        /// Ячейка, используемая для слива резидуля.
        /// </summary>
        /// <returns>Код ячейки.</returns>
        protected override ushort GetSlivVial() {
            // Returns the Sliv_1 code, 252.
            return GetVialCode(SpecialVials.Sliv_1);
        }
        #endregion
        #endregion
    }
}
