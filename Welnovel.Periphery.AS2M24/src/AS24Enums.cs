namespace Welnovel.Periphery.AS2M24
{
    /// <summary>
    /// Проверка виал перед анализом: нет, только виала пробы, или также виалы растворителей.
    /// </summary>
    public enum VialCheck
    {
        Disable,
        SampleOnly,
        All
    }

    /// <summary>
    /// Набор скоростей шприца: заданные пользователем или одна из предустановок для объёма шприца.
    /// </summary>
    public enum SpeedSelection
    {
        Custom,
        Maximum,
        OnColumn,
        Minimum
    }

    /// <summary>
    /// Виалы растворителей ДАЖ-28 для промывки: A, B или обе.
    /// </summary>
    public enum AS24SolventVials
    {
        A,
        B,
        A_B
    }

    /// <summary>
    /// Номер ошибки в кадре состояния ДАЖ-28 (6 бит); пустые виала пробы и виала промывки не
    /// аппаратные ошибки.
    /// </summary>
    public enum AS24StateError : byte
    {
        None = 0,
        EmptyVial = 1,
        EmptyWash = 2
    }

    /// <summary>
    /// Калибруемая величина, передаётся прибору вторым байтом команды 8.
    /// </summary>
    public enum CalibrateParam : byte
    {
        MethodsSyringeADelta = 0
    }
}
