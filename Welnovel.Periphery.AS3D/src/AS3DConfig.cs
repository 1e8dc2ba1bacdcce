/*
 * Sets AS3D defaults on an AS18Config: device type, 78 vials, 3 evaporators, fixed PP3 to PP7
 * values, and a sliv depth range of 0 to 12.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M18;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS3D
{
	public class AS3DConfig : AS18Config
	{
		public AS3DConfig(Syringes syringes)
			: base(syringes)
		{
			ASType = ASType.AS3D;
			MaxVialNumber = 78;
         EvaporatorsCount = 3; 
			PP3 = 0.274;
			PP4 = 0.3;
			PP5 = 76.3;
			PP6 = 18;
			PP7 = 77.27;
			SlivVialDepth = 0;
         MinSlivVialDepth = 0;
         MaxSlivVialDepth = 12;
		}
	}
}
