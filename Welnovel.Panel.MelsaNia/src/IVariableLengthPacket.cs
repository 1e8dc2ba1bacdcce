namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// Пакет, с переменным количеством данных
    /// </summary>
    public interface IVariableLengthPacket
    {
        /// <summary>
        /// The data count is set at run time, not fixed by the packet type.
        /// </summary>
        int Length { get; set; }
    }
}
