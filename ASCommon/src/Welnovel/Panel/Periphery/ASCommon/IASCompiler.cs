using System;

namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// Интерфейс компилятора методов автосамплера.
    /// </summary>
    public interface IASCompiler {
        /// <summary>
        /// Начать последовательность.
        /// </summary>
        void StartSequence();
        
        /// <summary>
        /// Сохранение состояния автосамплера.
        /// </summary>
        void StorePosition();
        
        /// <summary>
        /// Узнать текущее положение автосамплера.
        /// </summary>
        /// <returns>Положение автосамплера.</returns>
        long GetCurrentPosition();
        
        /// <summary>
        /// Сдвинуть кассету в определённое положение.
        /// </summary>
        /// <param name="position">Положение.</param>
        void MoveCassete(ushort position);
        
        /// <summary>
        /// Сдвинуть кассету в определённое положение.
        /// </summary>
        /// <param name="vial">Пробирка.</param>
        void MoveCassete(Enum vial);
        
        /// <summary>
        /// Переместить каретку в заданное положение с ограничением через датчики.
        /// </summary>
        /// <param name="position">Позиция.</param>
        /// <param name="speed">Скорость.</param>
        void MoveCarretBySensors(byte position, byte speed);
        
        /// <summary>
        /// Переместить каретку вверх на всю дистанцию с ограничением через датчики.
        /// </summary>
        /// <param name="speed">Скорость.</param>
        void MoveCarretBySensorsToUp(byte speed);
        
        /// <summary>
        /// Переместить каретку на определённую позицию.
        /// </summary>
        /// <param name="position">Позиция.</param>
        /// <param name="speed">Скорость.</param>
        void MoveCarretBySteps(ushort position, byte speed);
        
        /// <summary>
        /// Переместить каретку со знаком в указанное положение.
        /// </summary>
        /// <param name="position">Позиция.</param>
        /// <param name="speed">Скорость.</param>
        void MoveCarretByStepsEx(double position, byte speed);
        
        /// <summary>
        /// Переместить каретку на определённую дистанцию.
        /// </summary>
        /// <param name="depth">Глубина в мм.</param>
        /// <param name="speed">Скорость.</param>
        void MoveCarretByDepth(double depth, byte speed);
        
        /// <summary>
        /// Позиционирование каретки над испарителем.
        /// </summary>
        /// <param name="depth">Глубина в мм.</param>
        /// <param name="max">Максимальная глубина.</param>
        /// <param name="speed">Скорость.</param>
        void MoveCarretByEvaporatorDepth(double depth, double max, byte speed);
        
        /// <summary>
        /// Ввести пробу.
        /// </summary>
        /// <param name="steps">Шаги.</param>
        /// <param name="speed">Скорость.</param>
        void EnterProbe(ushort steps, byte speed);
        
        /// <summary>
        /// Перемещение поршня в заданное положение.
        /// </summary>
        /// <param name="position">Положение.</param>
        /// <param name="speed">Скорость.</param>
        void MovePiston(ushort position, byte speed);
        
        /// <summary>
        /// Перемещение поршня в заданное положение со крательным знаком.
        /// </summary>
        /// <param name="position">Положение.</param>
        /// <param name="speed">Скорость.</param>
        void MovePistonEx(double position, byte speed);
        
        /// <summary>
        /// Перемещение поршня в заданное положение.
        /// </summary>
        /// <param name="volume">Объём.</param>
        /// <param name="speeed">Скорость.</param>
        void MovePiston(double volume, byte speeed);
        
        /// <summary>
        /// Переместить поршень в позицию для промывки сверху.
        /// </summary>
        /// <param name="speed">Скорость.</param>
        void MovePistonToWashUpPosition(byte speed);
        
        /// <summary>
        /// Полностью осушить шприц.
        /// </summary>
        /// <param name="speed">Скорость.</param>
        void MovePistonToDown(byte speed);
        
        /// <summary>
        /// Тип цикла для сдвига поршня.
        /// </summary>
        /// <param name="count">Количество циклов.</param>
        void Cycle(byte count);
        
        /// <summary>
        /// Цикл с возвращением в определённое положение кассеты.
        /// </summary>
        /// <param name="count">Количество циклов.</param>
        /// <param name="position">Положение.</param>
        void Cycle(byte count, long position);
        
        /// <summary>
        /// Цикл.
        /// </summary>
        /// <param name="count">Количество.</param>
        void Loop(int count);
        
        /// <summary>
        /// Конец цикла.
        /// </summary>
        void EndLoop();
        
        /// <summary>
        /// Старт таймера.
        /// </summary>
        /// <param name="num">Номер.</param>
        /// <param name="time">Продолжительность.</param>
        void StartTimer(byte num, double time);
        
        /// <summary>
        /// Дождаться окончания таймера.
        /// </summary>
        /// <param name="num">Номер.</param>
        void WaitEndTimer(byte num);
        
        /// <summary>
        /// Старт ГХ.
        /// </summary>
        /// <param name="startChannel">Начальный канал.</param>
        void StartGC(int startChannel);
        
        /// <summary>
        /// Стоп ГХ.
        /// </summary>
        void StopGC();
        
        /// <summary>
        /// Ожидание.
        /// </summary>
        /// <param name="time">Время в мс.</param>
        void Wait(uint time);
        
        /// <summary>
        /// Ожидание.
        /// </summary>
        /// <param name="time">Время в с.</param>
        void WaitTime(double time);
        
        /// <summary>
        /// Передать значение в модуль ГХ.
        /// </summary>
        /// <param name="value">Значение.</param>
        void Valve(byte value);
        
        /// <summary>
        /// Включить.
        /// </summary>
        void ValveOn();
        
        /// <summary>
        /// Выключить.
        /// </summary>
        void ValveOff();
        
        /// <summary>
        /// Задание и установку нового состояния для AS3D.
        /// </summary>
        /// <param name="state">Состояние.</param>
        void SetState(AS3DState state);
        
        /// <summary>
        /// Ожидание нового состояния.
        /// </summary>
        /// <param name="delay">Таймаут.</param>
        void WaitOnNewState(double delay);
        
        /// <summary>
        /// Перемещение каретки к испарителю.
        /// </summary>
        /// <param name="num">Номер испарителя.</param>
        void MoveToEvaporator(byte num);
        
        /// <summary>
        /// Завершить и выключить.
        /// </summary>
        void Finish();
    }
}
