namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel.ModBus
{
    /// <summary>
    /// Modbus function code
    /// </summary>
    public enum ModBusFuncs
    {
        // Physical Discrete Output Tables
        FuncReadCoils = 0x01,
        FuncReadInputStatus = 0x02,
        // 16bit access Table
        FuncReadHoldingRegisters = 0x03,
        FuncReadInputRegisters = 0x04,
        FuncWriteSingleCoil = 0x05,
        FuncWriteSingleRegister = 0x06,

        FuncReadExceptionStatus = 0x07,

        // Diagnostics (Serial Line only)
        FuncDiagnostics = 0x08,

        FuncFetchCommEventCtr = 0x0B,

        FuncFetchCommEventLog = 0x0C,

        FuncWriteMultipleCoil = 0x0F,

        FuncWriteMultipleRegister = 0x10,
        FuncReportSlaveId = 0x11,

        // File record access
        FuncReadGeneralReference = 0x14,

       FuncWriteGeneralReference = 0x15,

        //Extended 16-bit dataaccess table
        FuncMaskWrite_4XRegister = 0x16,

        FuncReadWrite_4XRegisters = 0x17,

        FuncReadFifoQueue = 0x18,

        /// <summary>
        /// Exception responses carry the function code with the high bit set, so any function id at
        /// or above this value marks an error reply.
        /// </summary>
        FuncError = 0x81,
        FuncReadRegistersEx = 0x19
    }
}
