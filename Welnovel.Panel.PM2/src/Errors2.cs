using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2
{
	/// <summary>
	/// ErrNoError is 0, so default(TdsAlarm) means no alarm.
	/// </summary>
	public enum TdsAlarm
	{
		ErrNoError,
		ErrNoRashGP, // ОТСУТСТВ.СЕТЬ ВТОРИЧН.ПИТАНИЯ
		ErrNoGermet, // НЕ ОБЕСП.ГЕРМЕТ.ПОДКЛ.ДАТЧИКОВ   
		ErrNoGN, // ОТСУТСТВИЕ ГАЗА НОСИТЕЛЯ     
		ErrTempKr,
ErrTempLov,
		ErrTempTube, // ВЫХОД ТЕМП.ТРУБКИ ЗА ПРЕДЕЛü ШИРИН.
		ErrTempLin, // ВЫХОД ТЕМП.ЛИНИИ ЗА ПРЕДЕЛü ШИРИН. 
		ErrTap1, // НЕИСПРАВ.КРАНА АНАЛИЗ-КОНЦЕНТР  
		ErrTap2, // НЕИСПР.КРАНа КОНЦЕНТР-АНАЛИЗ 
	}

	/// <summary>
	/// Order differs from GasType: here Helium = 0 and Nitrogen = 1.
	/// </summary>
	public enum TdsGasType
	{
		Helium,
Nitrogen,
		Hydrogen,
		Argon,
	}

	public enum RegulatorType
	{
		R10,
		R11,
		R11B,
		R11A2,
		R10D,
		Irg10,
		Irgd,
		Flow,
	}
}
