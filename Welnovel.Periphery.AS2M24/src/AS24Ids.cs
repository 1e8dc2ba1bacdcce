namespace Welnovel.Periphery.AS2M24
{
    /// <summary>
    /// Поля кадра конфигурации ДАЖ-28 в порядке их следования в кадре (Cadr не находит идентификатор 0).
    /// </summary>
    public enum AS24ConfigParams
    {
        Id = 1,
        Version,
        VersionMetal,
        VersionPlate,
        VersionSoft,
        ConfigNum,
        SyringeVolume,
        SyringeScaleLength,
        NeedleLength,
        SyringeAttr,
        CountSampleVials,
        CountWashVials,
        MaxSampleVialDepth,
        MaxSolventVialDepth,
        MaxEvaporatorDepth,
        PP4,
        PP3
    }

    /// <summary>
    /// Поля кадра состояния ДАЖ-28 в порядке их следования в кадре (Cadr не находит идентификатор 0).
    /// </summary>
    public enum AS24State
    {
        Id = 1,
        State,
        PauseReadyError,
        ConfigNum
    }
}
