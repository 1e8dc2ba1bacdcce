using Welnovel.VirtualChromatograph.Welratra.Helpers;
using Welnovel.VirtualChromatograph.Welratra.ModBus;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    /// <summary>
    /// Команды автодозатора
    /// </summary>
    public class AutosamplerCommands
    {
        #region Поля, события и свойства

        #region
        /// <summary>
        /// Every command is a single Modbus register write, and success means only that the link
        /// returned Ok.
        /// </summary>
        private readonly ModBusMaster _modBus;
        #endregion

        #region
        /// <summary>
        /// X and Y target registers must be written before the move trigger at MoveCommandAddress.
        /// </summary>
        private const ushort XAddress = 0x0199;
        private const ushort YAddress = 0x019A;
        private const ushort MoveCommandAddress = 0x01C7;
        private const ushort InitXYCommandAddress = 0x01CC;
        private const ushort ResetAllRamAddress = 0x01C1;
        private const ushort ResetInjectionValveCyclesAddress = 0x01C2;
        private const ushort ResetSyringeValveCyclesAddress = 0x01C3;
        private const ushort InitAllAxesToHomeAddress = 0x01C4;
        private const ushort MoveToPosition = 0x01CF;
        private const ushort StartSampleSequenceAddress = 0x01F3;
        private const ushort StopSampleSequenceAddress = 0x01F4;
        private const ushort ExecuteWashAddress = 0x01F5;
        private const ushort LoadAnalysisProgramFromFramAddress = 0x01F6;
        private const ushort SaveAnalysisProgramToFramAddress = 0x01F7;
        private const ushort InjectSpecifiedVialAddress = 0x01F8;
        private const ushort ClearVialErrorAddress = 0x01F9;
        private const ushort MoveToNeedleServicePositionAddress = 0x01FA;
        private const ushort StopSelectedAxisMotorAxisAddress = 0x01FB;
        private const ushort ExecuteWashInjectionPortAddress = 0x01FC;
        private const ushort ExecuteWashWashPortAddress = 0x01FD;
        #endregion

        #endregion

        #region Конструкторы

        #region
        /// <summary>
        /// Инициализирует экземпляр класса
        /// </summary>
        /// <param name="modBus">Протокол обмена</param>
        public AutosamplerCommands(ModBusMaster modBus)
        {
            _modBus = modBus;
        }
        #endregion

        #endregion

        #region Методы

        #region
        /// <summary>
        /// Сбросить все данные в RAM к заводским настройкам
        /// </summary>
        /// <returns>Успех операции</returns>
        public bool ResetAllRamDataToDefaultValues()
        {
            // The value 0 here serves only as a trigger. The address selects the action.
            var command = _modBus.WriteSingleRegister(ResetAllRamAddress, 0);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Сбросить счетчик циклов клапана инжектора
        /// </summary>
        /// <returns>Успех операции</returns>
        public bool ResetInjectionValveСycleСounter()
        {
            var command = _modBus.WriteSingleRegister(ResetInjectionValveCyclesAddress, 0);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Сбросить счетчик циклов клапана шприца
        /// </summary>
        /// <returns>Успех операции</returns>
        public bool ResetSyringeValveCycleCounter()
        {
            var command = _modBus.WriteSingleRegister(ResetSyringeValveCyclesAddress, 0);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Инициализировать всё к исходной позиции
        /// </summary>
        /// <returns>Успех операции</returns>
        public bool InitializeAllAxisToHomePosition()
        {
            var command = _modBus.WriteSingleRegister(InitAllAxesToHomeAddress, 0);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Переместиться в позицию пробирки
        /// </summary>
        /// <param name="vialNumber">Номер пробирки</param>
        /// <returns>Успех операции</returns>
        public bool MoveToVial(int vialNumber)
        {
            // The cast wraps silently: a negative number or one above 65535 is sent modulo 65536.
            var command = _modBus.WriteSingleRegister(MoveToPosition, (ushort) vialNumber);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Переместиться в позицию координат
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <returns>Успех операции</returns>
        public bool MoveTo(float x, float y)
        {
            // The target coordinates are written first and the move is triggered last. If either
            // coordinate write fails, the method returns false without triggering, but an X
            // already written stays in the device.
            if (ModBusHelper.WriteHoldingFloat16(_modBus, XAddress, x, 91.5F) != ModBusFuncResult.Ok)
                return false;
            if (ModBusHelper.WriteHoldingFloat16(_modBus, YAddress, y, 91.5F) != ModBusFuncResult.Ok)
                return false;
            var command = _modBus.WriteSingleRegister(MoveCommandAddress, 0);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Переход осей X и Y в нулевую позицию
        /// </summary>
        /// <returns>Успех операции</returns>
        public bool InitXY()
        {
            var command = _modBus.WriteSingleRegister(InitXYCommandAddress, 0);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Старт инжекции образцов
        /// </summary>
        /// <returns>Успех операции</returns>
        public bool StartSampleSequence()
        {
            var command = _modBus.WriteSingleRegister(StartSampleSequenceAddress, 0);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Остановка инжекции образцов
        /// </summary>
        /// <returns>Успех операции</returns>
        public bool StopSampleSequence()
        {
            var command = _modBus.WriteSingleRegister(StopSampleSequenceAddress, 0);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Запуск мойки на выбранную позицию
        /// </summary>
        /// <param name="flag">Флаг</param>
        /// <returns>Успех операции</returns>
        public bool ExecuteWash(ushort flag)
        {
            // The flag is passed through unchanged. This class does not check its bits.
            var command = _modBus.WriteSingleRegister(ExecuteWashAddress, flag);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Загрузка программы анализа из памяти
        /// </summary>
        /// <returns>Успех операции</returns>
        public bool LoadAnalysisProgramFromFram()
        {
            var command = _modBus.WriteSingleRegister(LoadAnalysisProgramFromFramAddress, 0);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Сохранения программы анализа в память
        /// </summary>
        /// <returns>Успех операции</returns>
        public bool SaveAnalysisProgramToFram()
        {
            var command = _modBus.WriteSingleRegister(SaveAnalysisProgramToFramAddress, 0);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Инжекция выбранной пробы
        /// </summary>
        /// <param name="vialNumber">Номер пробирки</param>
        /// <returns>Успех операции</returns>
        public bool InjectSpecifiedVial(ushort vialNumber)
        {
            // The vial number is written as the register value, not as part of the address.
            var command = _modBus.WriteSingleRegister(InjectSpecifiedVialAddress, vialNumber);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Сброс флага ошибки пробирки
        /// </summary>
        /// <param name="vialNumber">Номер пробирки</param>
        /// <returns>Успех операции</returns>
        public bool ClearVialErrorFlag(ushort vialNumber)
        {
            var command = _modBus.WriteSingleRegister(ClearVialErrorAddress, vialNumber);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Перемещение в позицию обслуживания игл
        /// </summary>
        /// <returns>Успех операции</returns>
        public bool MoveToNeedleServicePosition()
        {
            var command = _modBus.WriteSingleRegister(MoveToNeedleServicePositionAddress, 0);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Остановка мотора на выбранной оси
        /// </summary>
        /// <param name="axis">Ось</param>
        /// <returns>Успех операции</returns>
        public bool StopSelectedAxisMotor(AutosamplerAxis axis)
        {
            // Sends the enum's numeric value, so the AutosamplerAxis values must match the
            // device's axis codes.
            var command = _modBus.WriteSingleRegister(StopSelectedAxisMotorAxisAddress, (ushort)axis);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Мойка через порт инжектора
        /// </summary>
        /// <param name="cycles">Количество циклов</param>
        /// <returns>Успех операции</returns>
        public bool ExecuteWashInjectionPort(ushort cycles)
        {
            // The cycle count is sent unchanged, with no upper bound applied here.
            var command = _modBus.WriteSingleRegister(ExecuteWashInjectionPortAddress, cycles);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #region
        /// <summary>
        /// Мойка через порт омывателя
        /// </summary>
        /// <param name="cycles">Количество циклов</param>
        /// <returns>Успех операции</returns>
        public bool ExecuteWashWashPort(ushort cycles)
        {
            var command = _modBus.WriteSingleRegister(ExecuteWashWashPortAddress, cycles);
            return command == ModBusFuncResult.Ok;
        }
        #endregion

        #endregion
    }
}
