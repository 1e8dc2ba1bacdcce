/*
 * Declares polarity, gain and frequency choices; each Gain and Frequency member equals its number,
 * so (int)Gain.X16 is 16.
 */
namespace Welnovel.Panel.PM2
{
	public enum Polarity
	{
		UniPolar = 0,
		BiPolar,
	}

	public enum Gain
	{
		X1 = 1,
		X2 = 2,
		X4 = 4,
		X8 = 8,
		X16 = 16,
		X32 = 32,
		X64 = 64,
		X128 = 128,
	}

	public enum Frequency
	{
		F10 = 10,
		F25 = 25,
		F50 = 50,
		F100 = 100,
		F200 = 200,
		F250 = 250,
	}
}
