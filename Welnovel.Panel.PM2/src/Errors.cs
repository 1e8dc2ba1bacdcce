using System.ComponentModel;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2
{
	/// <summary>
	/// No explicit values; None is 0, so default(FlashError) means no error.
	/// </summary>
	public enum FlashError
	{
		None,
		WriteError,
		FormatError,
		UnknownFileSystem,
		WrongAddressTable,
		UnsupportableDevice,
		FatError,
		NowFreeEntriesInDir,
		NotFreeSpace,
		ReadError,
		NoFreeFileNumbers,
		NameNotFound,
		InitializationError,
		CanNotDeleteFile,
		CanNotDeleteDirectoryEntry,
		WrongFileNumber,
	}

	/// <summary>
	/// Sequential from None = 0, so the order of entries sets each code.
	/// </summary>
	[TypeConverter(typeof (ResourceEnumConverter))]
	public enum ValvesError
	{
		None = 0,
		SamplingValveCircuits,
		SumplingValveSetupError,
		Sv1Circuit,
		Sv1SetupError,
		Sv2Circuit,
		Sv2SetupError,
		SamplingValveTemperatureSensorMalfunction, // 0... ОШИБ.ДАТ.НАГР. КЛАПАНА ПРОБООТБОРА 
		SvTemperatureSensorMalfunction, // 0... ОШИБ.ДАТ.НАГР. КЛАПАНА ПЕРЕКЛ. 
		MethanizerTemperatureSensorMalfunction, // 0... ОШИБ.ДАТ.НАГР. МЕТАНАТОРА 
		SamplingValveHeaterMalfunction, // 0... ОШИБ.НАГ.КЛАПАНА ПРОБООТБОРА 
		SvHeaterMalfunction, // 0... ОШИБ.НАГР. КЛАПАНА ПЕРЕКЛ. 
		MethanizerHeaterMulfunction, // 0... ОШИБ.НАГР. МЕТАНАТОРА 
		Sv3Circuit,
		Sv3SetupError,
	}

	/// <summary>
	/// Group heads TemperatureSensorError and HeaterMalfunction take their own numbers, 11 and 16,
	/// ahead of the per-valve entries.
	/// </summary>
	[TypeConverter(typeof (ResourceEnumConverter))]
	public enum SamplingValveError
	{
		None = 0,
		AnalysisPosition, // 0... КЛАПАН В ПОз.АНАЛИЗ
		SamplingPositionError, // 0... КЛАПАН В ПОз.ПРОБ.

		Sv1AnalysisError, // 0... НЕИСПРАВ.РАБОТА КЛАПАНА ПРОБООТБОРА[1]
		Sv1SamplingError, // 0... НЕИСПРАВН.РАБ.КЛАПАНА П О[1]

		Sv2AnalysisError, // 0... НЕИСПРАВ.РАБОТА КЛАПАНА ПРОБООТБОРА[2]
		Sv2SamplingError, // 0... НЕИСПРАВН.РАБ.КЛАПАНА П О[2]

		Sv3AnalysisError, // 0... НЕИСПРАВ.РАБОТА КЛАПАНА ПРОБООТБОРА[3]
		Sv3SamplingError, // 0... НЕИСПРАВН.РАБ.КЛАПАНА П О[3]

		Sv4AnalysisError, // 0... НЕИСПРАВ.РАБОТА КЛАПАНА ПРОБООТБОРА[4]
		Sv4SamplingError, // 0... НЕИСПРАВН.РАБ.КЛАПАНА П О[4]

		TemperatureSensorError,
		Sv1TemperatureSensorError, // 0... ОШИБКА ДАТЧИКА ТЕМПЕРАТУРЫ 1
		Sv2TemperatureSensorError, // 0... ОШИБКА ДАТЧИКА ТЕМПЕРАТУРЫ 2
		Sv3TemperatureSensorError, // 0... ОШИБКА ДАТЧИКА ТЕМПЕРАТУРЫ 3
		Sv4TemperatureSensorError, // 0... ОШИБКА ДАТЧИКА ТЕМПЕРАТУРЫ 4

		HeaterMalfunction,
		Sv1HeaterMalfunction, // 0... ОШИБКА НАГРЕВАТЕЛЯ 1
		Sv2HeaterMalfunction, // 0... ОШИБКА НАГРЕВАТЕЛЯ 2
		Sv3HeaterMalfunction, // 0... ОШИБКА НАГРЕВАТЕЛЯ 3
		Sv4HeaterMalfunction, // 0... ОШИБКА НАГРЕВАТЕЛЯ 4
	}

	/// <summary>
	/// Sequential from None = 0; ExceededPressureInBlocks = 6.
	/// </summary>
	[TypeConverter(typeof (ResourceEnumConverter))]
	public enum StreamValveError
	{
		None = 0,
		SampingValveSetupError, // 0... НЕИСПРАВН.САМОУСТАНОВКИ КЛАПАНОВ ОТБОРА
		Sv1SetupError, // 0... НЕИСПРАВН.САМОУСТАН. КЛАПАНА 1
		Sv2SetupError, // 0... НЕИСПРАВН.САМОУСТАН. КЛАПАНА 2
		Sv3SetupError, // 0... НЕИСПРАВН.САМОУСТАН. КЛАПАНА 3
		CurrentValveSwitchError, // 0... НЕТОЧН.ПЕРЕКЛ.ТОКА КЛАПАНА 
		ExceededPressureInBlocks, // 0... ПРЕВЫШЕ ПРИСУТС.ДАВЛЕНИЯ В БЛОКАХ
	}
}
