using System.Text;
using System.IO.Ports;

namespace Welnovel.VirtualChromatograph.Welratra.ModBus
{
    /// <summary>
    /// Режим
    /// </summary>
    public enum ModBusMode
    {
        /// <summary>
        /// RTU
        /// </summary>
        Rtu = 0,
        /// <summary>
        /// Ascii
        /// </summary>
        Ascii = 1,
        /// <summary>
        /// TCP/IP
        /// </summary>
        Tcp = 2
    }

    /// <summary>
    /// Коды функций
    /// </summary>
    public enum ModBusFuncs
    {
        /// <summary>
        /// Считать состояние выходов (coil)
        /// </summary>
        FuncReadCoils = 0x01,
        /// <summary>
        /// Считать состояние дискретных входов (input status)
        /// </summary>
        FuncReadInputStatus = 0x02,
        /// <summary>
        /// Считать значения регистров хранения (holding) (аналоговые)
        /// </summary>
        FuncReadHoldingRegisters = 0x03,
        /// <summary>
        /// Считать значения регистров ввода (input registers)
        /// </summary>
        FuncReadInputRegisters = 0x04,
        /// <summary>
        /// Установить состояние одного выхода (coil)
        /// </summary>
        FuncWriteSingleCoil = 0x05,
        /// <summary>
        /// Установить значение одного регистра хранения (holding)
        /// </summary>
        FuncWriteSingleRegister = 0x06,
        /// <summary>
        /// Считать значения исключений (exception status)
        /// </summary>
        FuncReadExceptionStatus = 0x07,
        /// <summary>
        /// Считать встроенный счетчик событий связи (comm event counter)
        /// </summary>
        FuncFetchCommEventCtr = 0x0B,
        /// <summary>
        /// Считать встроенный журнал событий связи (comm event log)
        /// </summary>
        FuncFetchCommEventLog = 0x0C,
        /// <summary>
        /// Установить состояние входов (coil) в серию последовательных регистров ввода
        /// </summary>
        FuncWriteMultipleCoil = 0x0F,
        /// <summary>
        /// Установить значения во множество последовательных регистров хранения
        /// </summary>
        FuncWriteMultipleRegister = 0x10,
        /// <summary>
        /// Считать информацию об устройстве
        /// </summary>
        FuncReportSlaveId = 0x11,
        /// <summary>
        /// Считать содержимое G-регистров
        /// </summary>
        FuncReadGeneralReference = 0x14,
        /// <summary>
        /// Записать в G-регистры
        /// </summary>
        FuncWriteGeneralReference = 0x15,
        /// <summary>
        /// Произв. запись бит в регистре
        /// </summary>
        FuncMaskWrite_4XRegister = 0x16,
        /// <summary>
        /// Одновременно записать и прочитать 4Х регистры
        /// </summary>
        FuncReadWrite_4XRegisters = 0x17,
        /// <summary>
        /// Чтение очереди FIFO
        /// </summary>
        FuncReadFifoQueue = 0x18,
        /// <summary>
        /// Ошибка
        /// </summary>
        FuncError = 0x81,
        /// <summary>
        /// Проверка последовательной линии связи, предусмотренная для выявления причин ошибочного ответа на предыдущий запрос
        /// </summary>
        FuncDiagnostics = 0x08
    }

    /// <summary>
    /// Тип регистров
    /// </summary>
    public enum RegistersType
    {
        /// <summary>
        /// Holding регистры
        /// </summary>
        Holding = 0,
        /// <summary>
        /// Input регистры
        /// </summary>
        Input = 1,
    }

    /// <summary>
    /// Результат обработки
    /// </summary>
    public enum ModBusFuncResult
    {
        /// <summary>
        /// Удачно завершено
        /// </summary>
        Ok,
        /// <summary>
        /// Не установлено соединение
        /// </summary>
        ErrorNotConnected,
        /// <summary>
        /// Не ожидаемый ответ
        /// </summary>
        ErrorNotExpectedResponse,
        /// <summary>
        /// Не корректное значение контрольной суммы пакета
        /// </summary>
        ErrorIncorrectCheckSum,
        /// <summary>
        /// Времени ответа истечен
        /// </summary>
        ErrorResoponseIsTimedOut,
        /// <summary>
        /// Ошибка, переданная в ответе
        /// </summary>
        ErrorResponse,
    }

    /// <summary>
    /// Событие, возникающее при приеме байта данного из модема
    /// </summary>
    /// <param name="sender">Объект, вызвавший событие</param>
    /// <param name="data">Полученные данные</param>
    public delegate void ReceivedDataHandler(object sender, byte[] data);

    /// <summary>
    /// Событие, возникающее когда пакет полностью принят из модема
    /// </summary>
    /// <param name="sender">Объект, вызвавший событие</param>
    /// <param name="data">Полученный пакет</param>
    public delegate bool PacketFullHandler(object sender, byte[] data);
}
