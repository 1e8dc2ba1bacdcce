/*
 * Closes the generic settings base over AS3DUMethod and AS3DUSamplePreparation, and passes both
 * storages unchanged to the base constructor.
 */
namespace Welnovel.Periphery.AS3DU
{
    using Welnovel.Periphery.ASCommon;

    public class AS3DUSettings : AS3DUSettingsBase<AS3DUMethod, AS3DUSamplePreparation>
    {
        public AS3DUSettings(ASMethodStorage<AS3DUMethod> storage, ASMethodStorage<AS3DUSamplePreparation> spStorage)
            : base(storage, spStorage)
        {
        }
    }
}
