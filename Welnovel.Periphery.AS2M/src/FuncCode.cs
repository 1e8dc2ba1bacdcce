namespace Welnovel.Periphery.AS2M
{
    /// <summary>
    /// Код функции управления в запросе к автосамплеру (второй байт после 5).
    /// </summary>
    public enum ReqFuncCode : byte
    {
        Stop = 1
    }

    /// <summary>
    /// Код ответа автосамплера (первый байт); ответ сброса несёт код ошибки.
    /// </summary>
    public enum RespFuncCode : byte
    {
        Reset = 2
    }
}
