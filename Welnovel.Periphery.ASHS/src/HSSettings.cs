/*
 * Concrete headspace vial settings that close the generic base with HSMethod as both method and
 * sample-preparation type and HSConfig as configuration.
 */
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.ASHS
{
    public class HSSettings : HSSettingsBase<HSMethod, HSMethod, HSConfig>
    {
        public HSSettings(ASMethodStorage<HSMethod> methodStorage, ASMethodStorage<HSMethod> samplePreparationStorage) : base(methodStorage, samplePreparationStorage)
        {
        }
    }
}
