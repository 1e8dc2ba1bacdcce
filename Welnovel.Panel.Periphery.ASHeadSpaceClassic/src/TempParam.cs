/*
 * Numbers syringe, needle and four vial parameters 1 to 6, each Set counterpart six higher.
 */
namespace Welnovel.Panel.Periphery.ASHeadSpaceClassic
{
	public enum TempParam
	{
		Syringe = 1,
		Needle = 2,
		Vial1 = 3,
		Vial2 = 4,
		Vial3 = 5,
		Vial4 = 6,

		SetSyringe = 7,
		SetNeedle = 8,
		SetVial1 = 9,
		SetVial2 = 10,
		SetVial3 = 11,
		SetVial4 = 12,
	}
}
