using System;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASCommon
{
    /// <summary>
    /// Abstraction over the command builders, so sampling stages can be compiled without knowing
    /// the concrete device compiler.
    /// </summary>
    public interface IASCompiler
    {
        /// <summary>
        /// Максмальная глубина пробоотбора
        /// </summary>
        double MaxVialDepth { get; }

        /// <summary>
        /// Максимальная глубина погружения в испаритель
        /// </summary>
        double MaxEvaporatorDepth { get; }

        /// <summary>
        /// Конвертер шагов каретки
        /// </summary>
        Func<double, ushort> CarretSteps { get; }

        /// <summary>
        /// Функция преобразующая объём в шаги
        /// </summary>
        Func<double, short> VolumeSteps { get; }

        /// <summary>
        /// Начинает простую линейную последовательность
        /// </summary>
        /// <param name="soft">мягкий сброс</param>
        void StartSequence(bool soft);

        /// <summary>
        /// Перемещает указанную каретку на необходимое расстояние от начального положения
        /// </summary>
        /// <param name="position">позиция в шагах</param>
        /// <param name="speed">скорость смотреть в спецификации</param>
        void MoveCarretBySteps(int position, byte speed);

        /// <summary>
        /// Перемещение поршня шприца на заданный объём
        /// </summary>
        /// <param name="position">объём (+ наабр, - впрыск, 0 - поршень вверх)</param>
        /// <param name="speed">скорость в импульсах</param>
        void MovePiston(short position, int speed);

        /// <summary>
        /// Перемещение поршня шприца на заданный объём
        /// </summary>
        /// <param name="position">объём (+ наабр, - впрыск, 0 - поршень вверх)</param>
        /// <param name="speed">скорость в импульсах</param>
        void MovePistonHz(short position, ushort speed);

        /// <summary>
        /// Установить позицию поршня в верхнем положении( при положении катетра над вайлом)
        /// </summary>
        /// <param name="speed">смотреть спецификацию текущего прибора в таблице скорости</param>
        void MovePistonToWashUpPosition(int speed);

        /// <summary>
        /// Установить позицию поршня в верхнем положении( при положении катетра над вайлом)
        /// </summary>
        /// <param name="speed">смотреть спецификацию текущего прибора в таблице скорости</param>
        void MovePistonToWashUpPositionHz(ushort speed);

        /// <summary>
        /// Перемещает поршень в нижнее положение
        /// </summary>
        /// <param name="speed">смотреть спецификацию текущего прибора в таблице скорости</param>
        void MovePistonToDown(int speed);

        /// <summary>
        /// Перемещает поршень в нижнее положение
        /// </summary>
        /// <param name="speed">смотреть спецификацию текущего прибора в таблице скорости</param>
        void MovePistonToDownHz(ushort speed);

        /// <summary>
        /// Передвижение шприца поршнем
        /// </summary>
        /// <param name="volume">объём для передвижения</param>
        /// <param name="speed">скорость передвижения</param>
        void MovePistonByVolume(double volume, int speed);

        /// <summary>
        /// Передвижение шприца поршнем
        /// </summary>
        /// <param name="volume">объём для передвижения</param>
        /// <param name="speed">скорость передвижения</param>
        void MovePistonByVolumeHz(double volume, ushort speed);

        /// <summary>
        /// Включает приготовленное ГХ
        /// </summary>
        /// <param name="startChannel"></param>
        void StartGC(int startChannel);

        /// <summary>
        /// Завершает линейную последовательность
        /// </summary>
        void StopGC();

        /// <summary>
        /// Задержка перед выполнением важной команды.
        /// </summary>
        /// <param name="time">Время задержки в миллисекундах</param>
        void Wait(UInt32 time);

        /// <summary>
        /// Задержка перед выполнением важной команды.
        /// </summary>
        /// <param name="time">Время задержки в секундах</param>
        void WaitTime(double time);

        /// <summary>
        /// Starts timer num for time seconds. Pair it with WaitEndTimer using the same num.
        /// </summary>
        void StartTimer(byte num, double time);

        void WaitEndTimer(byte num);

        /// <summary>
        /// Погрузить в испаритель
        /// </summary>
        /// <param name="depth">глубина в мкм</param>
        /// <param name="speed">скорость в единицах каретки</param>
        /// <param name="timeBefore">time до ввода пробы (в секундах)</param>
        /// <param name="timeAfter">time после ввода пробы (в секундах)</param>
        /// <param name="startChannel">канал ГХ на который выводим сигнал о начале ввода</param>
        /// <param name="sampleVolume">объём пробы</param>
        /// <param name="evaporatorPosition">Номер допустимого положения испарителя при проколе septum илиэшелонированном вводе в КИВ - 0,2 или 1. Если проверка не нужна - 0.</param>
        /// <returns></returns>
        bool EnterProbe(double depth, int speed, double timeBefore, double timeAfter, int startChannel, double sampleVolume, int evaporatorPosition = 0);

        /// <summary>
        /// Управление продувкой воздухом
        /// </summary>
        /// <param name="state">состояние клапана</param>
        void Valve(ValveState state);

        /// <summary>
        /// Установка состояния
        /// </summary>
        /// <param name="state">состояние</param>
        void SetState(byte state);

        /// <summary>
        /// Установка состояния с циклическим ожиданием нажатия кнопки и проверкой состояния
        /// </summary>
        /// <param name="delay">задержка проверки</param>
        void WaitOnNewState(double delay);

        /// <summary>
        /// An implementation may treat SetStage and SetGoal as no-ops, as ASModernCompiler does.
        /// </summary>
        void SetStage(int stage);

        void SetGoal(Goal goal);

        void StartStopwatch(int num);

        void FinishStopwatch(int num);

        /// <summary>
        /// Returns the compiled command bytes. Call it after all other commands.
        /// </summary>
        byte[] Finish();

        void GetFreeVial();

        void SmartWait(double time);

        /// <summary>
        /// The purpose is optional. ASModernCompiler does not use it.
        /// </summary>
        void MoveCassete(ushort position, PositionPurpose? purpose = null);
        void MoveToEvaporator(byte num);
        void MoveToLoadPosition(ushort position);
        void CheckVialPosition(ushort position);
    }

    /// <summary>
    /// On is fixed at 0 because the value is cast straight to the command byte.
    /// </summary>
    public enum ValveState
    {
        /// <summary>
        /// Воздух пропускает внутрь
        /// </summary>
        On = 0,
        /// <summary>
        /// Не пропускает воздух
        /// </summary>
        Off
    }

    /// <summary>
    /// Target stops for carret moves by sensor. The two depth entries are turned into steps from
    /// the compiler's stored limits.
    /// </summary>
    public enum SensorPosition
    {
        MaxVialDepth,
        MaxEvaporatorDepth,
        TouchVial,
        Up
    }
}
