/*
 * Binds the shared sample preparation base to AS3DUConfig and adds no members.
 */
namespace Welnovel.Periphery.AS3DU
{
    using Welnovel.Periphery.ASCommon;
    using Welnovel.Periphery.AS2M;

    public class AS3DUSamplePreparation : AS2SamplePreparationBase<AS3DUConfig>
    {
    }
}
