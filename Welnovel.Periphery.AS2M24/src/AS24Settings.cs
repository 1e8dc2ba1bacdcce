/*
 * Binds the generic settings base to this device's method, sample-preparation and config types,
 * passing both storages straight to the base.
 */
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    public class AS24Settings : ASSettingsBase<AS24Method, AS24SamplePreparation, AS24Config>
    {
        public AS24Settings(ASMethodStorage<AS24Method> storage,
            ASMethodStorage<AS24SamplePreparation> spStorage) : base(storage, spStorage)
        {
        }
    }
}
