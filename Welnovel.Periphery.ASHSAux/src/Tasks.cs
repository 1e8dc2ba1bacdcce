using Welnovel.Periphery.ASHS;

namespace Welnovel.Periphery.ASHSAux
{
    /// <summary>
    /// Ответы дозатора, по которым его узнают через хроматограф: кадр идентификации
    /// (конфигурации) "01 09 ..." несёт во втором байте тип дозатора.
    /// </summary>
    public enum Tasks : byte
    {
        Идентификация = HSDevice.DeviceNumber
    }
}
