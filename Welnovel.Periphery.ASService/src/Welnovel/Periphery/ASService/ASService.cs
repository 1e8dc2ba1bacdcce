/*
 * Holds only enums of fixed integer codes; the explicit values are their contract, so renumbering
 * a member changes the integer it converts to.
 */
namespace Welnovel.Periphery.ASService
{
	public enum RealZId
	{
		Id = 1,
		Type = 2,
		ZPos = 3,
		RamZ = 4,
		MaxZ = 5,
		MinZ = 6,
	}

	/// <summary>
	/// Unknown is 0, so a default-initialized SensorState reads as Unknown.
	/// </summary>
	public enum SensorState : int
	{
		Unknown = 0,	// Не определен
		Open = 1,		// На концевике
		Close = 2,		// С концевика
	}

	public enum ServiceExportId
	{
		Id = 1,
		Mode = 2,
		Engine = 3,
		Clapan = 4,
		CalibrationPosition = 5,
		ResetCalibrationPosition = 6,
		CalibrationZ = 7,
	}

	public enum ServiceImport24Id
	{
		Id = 1,
		Cassete = 2,
		Carete = 3,
		Syringe = 4,
		Touch = 5,
		SyringeDet1 = 6,
		SyringeDet2 = 7,
		SyringeDet3 = 8,
		Block = 9,
	}

	public enum ServiceImportCasseteId
	{
		Id = 1,
		CasseteCount = 2,
		CasseteStart = 3,
		CarreteUp = 4,
		CarreteDown = 5,
		Syringe = 6,
		Block = 7,
	}

	public enum ServiceImportId
	{
		Id = 1,
		AxisX = 2,
		AxisY = 3,
		AxisZ = 4,
		Piston = 5,
		Touch = 6,
		Syringe1 = 7,
		Syringe2 = 8,
		Lotok1 = 9,
		Lotok2 = 10,
		Shaker = 11,
	}

	/// <summary>
	/// Each Eep member equals its Ram counterpart plus 4, as RamX 3 and EepX 7.
	/// </summary>
	public enum XYZId
	{
		Id = 1,
		Type = 2,
		RamX = 3,
		RamY = 4,
		RamZ = 5,
		RamCRC = 6,
		EepX = 7,
		EepY = 8,
		EepZ = 9,
		EepCRC = 10,
	}

	/// <summary>
	/// Numbering starts at Id = 0, so unlike the other identifier enums its default value is a
	/// named member; Eep members again sit 4 above Ram ones.
	/// </summary>
	public enum Z24Id
	{
		Id = 0,
		RamVial1 = 1,
		RamVialSliv = 2,
		RamEvaporator = 3,
		RamCRC16 = 4,
		EepVial1 = 5,
		EepVialSliv = 6,
		EepEvaporator = 7,
		EepCRC16 = 8,
	}
}
