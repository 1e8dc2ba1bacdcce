/*
 * Sample preparation type for AS3DConfig, adding no members of its own.
 */
using Welnovel.Periphery.AS2M;

namespace Welnovel.Periphery.AS3D
{
	public class AS3DSamplePreparation : AS2SamplePreparationBase<AS3DConfig>
	{}
}
