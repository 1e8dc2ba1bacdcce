/*
 * Maps Modbus function names to the numeric codes sent in a request's function byte.
 */
namespace Welnovel.Panel.PassiveDevices.Thermohygrometer.ModBus
{
	public enum ModBusFuncs
	{
        FuncReadCoils = 1,
        FuncReadInputStatus = 2,
        FuncReadHoldingRegisters = 3,
        FuncReadInputRegisters = 4,
        FuncWriteSingleCoil = 5,
        FuncWriteSingleRegister = 6,
        FuncReadExceptionStatus = 7,
        FuncFetchCommEventCtr = 11,
        FuncFetchCommEventLog = 12,
        FuncWriteMultipleCoil = 15,
        FuncWriteMultipleRegister = 16,
        FuncReportSlaveId = 17,
        FuncReadGeneralReference = 20,
        FuncWriteGeneralReference = 21,
        FuncMaskWrite_4XRegister = 22,
        FuncReadWrite_4XRegisters = 23,
        FuncReadFifoQueue = 24,
        /// <summary>
        /// A Modbus exception reply sets the high bit (0x80) of the function code, so 129 is the
        /// error reply to function 1, read coils.
        /// </summary>
        FuncError = 129,

        /// <summary>
        /// Each member has an explicit value, so placing these last changes none of the codes.
        /// </summary>
        FuncDiagnostics = 8,
        FuncReadRegistersEx = 25
	}
}
