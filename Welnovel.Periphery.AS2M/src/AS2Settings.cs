using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M
{
    /// <summary>
    /// Режим ДАЖ-14 для виалы: метод и пробоподготовка по их id.
    /// </summary>
    public class AS2Settings : ASSettingsBase<AS2Method, AS2SamplePreparation, AS2Config>
    {
        public AS2Settings(ASMethodStorage<AS2Method> storage, ASMethodStorage<AS2SamplePreparation> spStorage)
            : base(storage, spStorage)
        {
        }
    }
}
