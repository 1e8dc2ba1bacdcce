using System;
using System.Linq;

using Welnovel.Periphery.ASAN;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.SequencePlayer;
using Welnovel.PeripheryPlugin.Common;

using Math = System.Math;

namespace Welnovel.Periphery.ASAN2
{
    /// <summary> Компилятор ДАЖ. </summary>
    public class ANCompiler:BaseHSCompiler<IHSVial>
    {
        /// <summary> Конфигурация оборудования. </summary>
        private ANConfig _config;

        /// <summary> Компиляция метода ДАЖ. </summary>
        public SeqObject[] CompileMethod(ANMethod method, IHSVial vial, ANConfig config)
        {
            // With no configuration nothing is compiled and the caller gets null rather than an
            // empty program.
            if (config == null)
                return null;
            // The current vial and configuration must be set before InitCompiler and every helper
            // below, since the step and speed conversions all read _config.
            curVial = vial;
            _config = config;
            InitCompiler();
            var common = method.Common;
            // Temperature commands go first so the thermostat and syringe start settling before
            // any movement.
            CompileTempMethod(common.ThermostatTemp, common.SyringeTemp, 0, false);

            CompileShaker(method.Shaker);

            // Перемещение пробирки в дозатор
            Add(HSCommand.MoveBarcode, vial.VialNumber, GetIncubatorPosition(vial));

            // The liquid vial number comes from the mix settings and the sample vial number, which
            // is narrowed to ushort here.
            var liqudVialNumber = Welnovel.Periphery.ASAN.ANCompiler.GetLiquidVialNumber(method.LiquidMix, (ushort)vial.VialNumber);
            CompileLiquidMix(method.LiquidMix, liqudVialNumber);

            // Blowdown before sampling uses the sampling speed, not a speed of its own.
            CompileBlowdown(method.BlowdownBefore, method.Sampling.Speed);

            // When the blowdown before is active its volume is passed on so the syringe first draws
            // and discharges that same volume as sample preparation.
            CompileSampling(method.Sampling, method.BlowdownBefore.IsActive ? method.BlowdownBefore.Volume : 0); // Если включен сброс ПЕРЕД - нужно выполнить пробоподготовку с этим же объемом 

            CompileInjection(method.Injection);

            // The vial is returned only after injection, so it stays in the dispenser for the
            // whole sampling and injection.
            Add(HSCommand.MoveVialToSampler, GetIncubatorPosition(vial), vial.VialNumber);

            CompileWaterWash(method.WaterWash);

            CompileBlowdown(method.BlowdownAfter, method.Sampling.Speed);

            // Position 0 parks the dispenser after washing and the final blowdown.
            CompileMoveToVial(0);

            // A default HSShaker element ends every program.
            GetProgramElements().Add(new HSShaker());

            return ProgramElements.ToArray();
        }

        #region // LiquidMix Main procedures

        /// <summary> Перемешивание в жидкостном флаконе. </summary>
        private void CompileLiquidMix(LiquidMix liquidMix, int liqudVialNumber)
        {
            // An inactive mix adds no commands, and the vial is not visited.
            if (!liquidMix.IsActive)
                return;

            CompileMoveToVial(liqudVialNumber);
            MoveCarretByDepth(_config.MaxVialDepth);

            // With SyringeCount 0 the cycle is skipped, but one draw still follows below.
            if (liquidMix.SyringeCount > 0)
            {
                BeginCycle();
                MovePistonByVolumeEx(liquidMix.Volume, liquidMix.Speed);
                // The latency appears to be in seconds while CompileDelay takes minutes, for
                // example 30 s becomes 0.5.
                CompileDelay(liquidMix.PistonLatency/60d, DelayCode.LiquidMix);
                MovePistonToDownEx(liquidMix.Speed);
                EndCycle(liquidMix.SyringeCount);
            }
            // The last draw is kept in the syringe and discharged into the incubator vial, not
            // back into the liquid vial.
            MovePistonByVolumeEx(liquidMix.Volume, liquidMix.Speed);
            CompileDelay(liquidMix.PistonLatency/60d, DelayCode.LiquidMix2);

            // The carriage must rise to its sensors before moving sideways, or the needle would be
            // dragged through the vial wall.
            MoveCarretBySensorsToUp(5);
            CompileMoveToIncubator(curVial);
            // The needle goes only half of MaxVialDepth into the incubator vial, so it stays above
            // the liquid.
            MoveCarretByDepth(_config.MaxVialDepth/2d);
            MovePistonToDownEx(liquidMix.Speed);

            MoveCarretUpDef();
        }

        /// <summary> Дренирование дозатора. </summary>
        private void CompileBlowdown(BlowdownAfter blowdown, double speed)
        {
            // An inactive blowdown adds nothing, whether before or after.
            if (!blowdown.IsActive)
                return;
            // The piston is raised to the wash port first, so the open valve purges the syringe
            // for the set duration before the piston returns down.
            MovePistonToWashUpPosition(speed);
            CompileValveOn();
            CompileDelay(blowdown.Duration, DelayCode.Blowdown);
            CompileValveOff();
            MovePistonToDownEx(speed);
        }

        #endregion

        #region // Sampling Main procedures

        /// <summary> Пробоотбор. Если PreVolume > 0.0 - выполняется пробоподготовка. </summary>
        private void CompileSampling(SamplingAN sampling, double preVolume)
        {
            // Набор пробоподготовки
            if (preVolume > 0)
                MovePistonByVolumeEx(preVolume, sampling.Speed);

            CompileMoveToIncubator(curVial);
            MoveCarretByDepth(sampling.VialDepth); 

            // Откачка пробоподготовки
            if (preVolume > 0)
            {
                // The preparation volume is discharged into the vial at sampling depth before the
                // real sampling starts.
                MovePistonToDownEx(sampling.Speed);
                CompileDelay(sampling.PistonLatency / 60d, DelayCode.Blowdown2);
            }

            // SyringeCount cycles pump the sample volume in and out; 0 skips to the single final
            // draw.
            if (sampling.SyringeCount > 0)
            {
                // Прокачка объема взятия пробы заданное кол-во циклов
                BeginCycle();
                MovePistonByVolumeEx(sampling.Volume, sampling.Speed);

                CompileDelay(sampling.PistonLatency / 60d, DelayCode.Sampling);
                MovePistonToDownEx(sampling.Speed);
                EndCycle(sampling.SyringeCount); 
            }

            // Набор объема взятия пробы
            MovePistonByVolumeEx(sampling.Volume, sampling.Speed);

            CompileDelay(sampling.PistonLatency / 60d, DelayCode.Sampling2);

            // The syringe keeps the sample volume while the carriage lifts, ready for injection.
            MoveCarretUpDef();
        }

        /// <summary> Расчет количества шагов для объема объема шприца. </summary>
        private int GetVolumeSteps(double volume, ANConfig config)
        {
            return config.Syringe.VolumeToSteps(volume, config.PP3);
        }

        /// <summary> Расчет количества шагов для перемещения каретки с заданным объемом. </summary>
        private int GetCarretSteps(double volume, ANConfig config)
        {
            // The result is cast to ushort, so depths over 65535 steps wrap. For example 10 / 0.05
            // = 200 steps.
            return (ushort)Math.Round(volume / config.PP4, MidpointRounding.AwayFromZero);
        }

        /// <summary> Расчет количества шагов для скорости поршня в таймера. </summary>
        private int GetSamplerSpeed(double volumeSpeed, ANConfig config)
        {
            return config.Syringe.SpeedTo(volumeSpeed, config.PP3);
        }

        /// <summary> Компилирование инжекции. </summary>
        private void CompileInjection(InjectionAN injection)
        {
            var list = GetProgramElements();
            var injectionHS = new InjectionHS
            {
                EvaporatorDepth = injection.EvaporatorDepth,
                WarmTimeBefore = injection.WarmTimeBefore,
                WarmTimeAfter = injection.WarmTimeAfter
            };
            // Step and speed conversions are passed as delegates, so the probe element converts
            // the injection depths with the current _config.
            list.Add(new HSEnterProbe(curVial, injectionHS, curVial.EvaporatorNumber, curVial.StartChannel, 
                a => GetCarretSteps(a, _config), a => GetSamplerSpeed(a, _config), Sec2HSTime)
                {
                    HardwareStart = _config.HardwareStart
                });
        }

        /// <summary> Промывка в растворителях. </summary>
        private void CompileWaterWash(WaterWash waterWash)
        {
            // A zero wash count means no wash, even when washing is active.
            if (!waterWash.IsActive || waterWash.CountWash == 0)
                return;

            // Vial23 runs vials 2 and 3, Vial2 runs only vial 2, Vial3 runs only vial 3.
            var w0 = (waterWash.WashVials == WaterWashVials.Vial3) ? 3 : 2; // Первый цикл в 3 или 2
            var w1 = (waterWash.WashVials == WaterWashVials.Vial2) ? 2 : 3; // Последний в 2 или 3

            for (var number = w0; number <= w1; number++)
            {
                BeginCycle();
                CompileMoveToVial(number);
                MoveCarretByDepth(_config.MaxVialDepth); // Вглубь до максимальной глубины
                MovePistonByVolumeEx(waterWash.Volume, waterWash.Speed);
                CompileDelay(waterWash.PistonLatency/60d, DelayCode.WaterWash);
                MoveCarretUpDef();

                // Vial 1 is where each wash fill is discharged.
                CompileMoveToVial(1);
                // A depth of 4 covers 1.5 in the vial plus 2.5 into the port, following the
                // existing note.
                MoveCarretByDepth(4d); // 1.5мл/пробирка + 2.5в патрубок
                MovePistonToDownEx(waterWash.Speed);

                MoveCarretUpDef();
                // The cycle wraps a single vial, so each wash vial repeats CountWash times before
                // the next one starts.
                EndCycle(waterWash.CountWash);
            }
        }

        #endregion

        #region // Basic procedures

        /// <summary> Выполнить перемещение поршня на заданный объем. </summary>
        /// <param name="volume">Объем</param>
        /// <param name="speed">Скорость перемещения</param>
        protected void MovePistonByVolumeEx(double volume, double speed)
        {
            Add(HSCommand.MovePistonByVolume, GetVolumeSteps(volume, _config), GetSamplerSpeed(speed, _config));
        }

        /// <summary> Переместить поршень вниз. </summary>
        protected void MovePistonToDownEx(double speed)
        {
            // A volume of 0 steps is the bottom piston position, that is, an empty syringe.
            Add(HSCommand.MovePistonByVolume, 0, GetSamplerSpeed(speed, _config));
        }

        /// <summary> Переместить каретку в верхнее положение по умолчанию. </summary>
        protected void MoveCarretUpDef()
        {
            // A depth of -1 sends the carriage up to its sensors at speed 5, the same as
            // MoveCarretBySensorsToUp(5).
            Add(HSCommand.CarretByDepth, -1, 5);
        }

        /// <summary> Переместить поршень шприца к патрубку. </summary>
        protected void MovePistonToWashUpPosition(double speed)
        {
            // A value of -1 sends the piston to the wash port position instead of to a volume.
            Add(HSCommand.MovePistonByVolume, -1, GetSamplerSpeed(speed, _config));
        }

        /// <summary> Перемещение каретки на заданную глубину в мм. </summary>
        protected void MoveCarretByDepth(double depth)
        {
            Add(HSCommand.CarretByDepth, Welnovel.Periphery.ASAN.ANCompiler.DepthToSteps(depth), 5);
        }

        /// <summary> Перемещение каретки до достижения датчиков. </summary>
        private void MoveCarretBySensorsToUp(byte speed)
        {
            Add(HSCommand.CarretByDepth, -1, speed);
        }

        private double SyringeVolume => _config.Syringe.MaxVolume;

        #endregion
    }
}
