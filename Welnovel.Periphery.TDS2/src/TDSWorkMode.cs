namespace Welnovel.Periphery.TDS2
{
    /// <summary>
    /// Analysis = 0 is the value of an unset mode. The other modes keep fixed numbers 1 to 4.
    /// </summary>
    public enum TdsWorkMode
    {
        Analysis = 0,           // Анализ
        Conditioning = 1,       // Обработка
        TrapCleaning = 2,       // Очистка трапа
        TrapTest = 3,           // Проверка трапа
        Annealing = 4,          // Прокаливание трапа
    }
}
