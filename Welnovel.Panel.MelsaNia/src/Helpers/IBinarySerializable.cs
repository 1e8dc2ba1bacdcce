namespace Welnovel.Panel.MelsaNia.Helpers
{
    /// <summary>
    /// Содержит методы для сохранения в стрим и чтения из стрима
    /// </summary>
    public interface IBinarySerializable
    {
        /// <summary>
        /// Сохранение/Чтение из стрима
        /// </summary>
        /// <param name="wrapper">Передается обертка класса содержащая стрим плюс доп. методы (например DeSerializer инсциирут свою оберту и заполняет пансель Мадуля значениями из входящего пакета)</param>
        void Serialize(Wrapper wrapper);
    }
}
