/*
 * Lists pressure units as codes counting up from psuKPA = 0 to psuMM = 5.
 */
namespace Welnovel.Panel.PM2.Helpers
{
	public enum PressureUnits
	{
		psuKPA = 0,
		psuPSI,
		psuBAR,
		psuDIN,
		psuATM,
		psuMM,
	}
}
