namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    /// Поля кадра конфигурации (HSConfigCadr), в порядке кадра.
    /// </summary>
    public enum HSConfigParam
    {
        /// <summary>
        /// Values run from 1 in frame order, so ThermostatPositionNum is 18. Inserting a member
        /// renumbers every member after it.
        /// </summary>
        Id = 1,
        AsType,
        DesignVersion,
        BoardVersion,
        SoftwareVersion,
        SyringeHolderType,
        SyringeVolume,
        SyringeScaleLength,
        NeedleLength,
        SyringeAttr,
        WorkVialNum,
        SolventVialNum,
        SampleVialNeedlemaxDepth,
        ServiceVialNeedleMaxDepth,
        EvaporatorNeedleMaxDepth,
        CarrStep,
        NeedleStep,
        ThermostatPositionNum
    }
}
