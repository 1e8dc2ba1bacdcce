namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    #region Статус автосемплера

    /// <summary>
    ///     Статус автосемплера
    /// </summary>
    public interface ILasStatus
    {
        /// <summary>
        ///     Стадия выполнения
        /// </summary>
        int DeviceStage { get; set; }

        /// <summary>
        ///     Ошибка автосемплера
        /// </summary>
        int DeviceError { get; set; }

        /// <summary>
        ///     Статус
        /// </summary>
        bool OperationStatus{ get; set; }
        /// <summary>
        ///     Флаг
        /// </summary>
        bool OperationFlag{ get; set; }

        /// <summary>
        ///     Объем шприца
        /// </summary>
        int  DeviceSyringeVolume{ get; set; }

        /// <summary>
        ///     Делительный лимб
        /// </summary>
        float  DeviceSyringeScaleLength{ get; set; }

        /// <summary>
        ///     Количество использованных флаконов с пробой
        /// </summary>
        int  UsedVialNumber{ get; set; }

        /// <summary>
        ///     Количество использованных флаконов с растворителем
        /// </summary>
        int SolventVialNumber{ get; set; }
    }

    #endregion
}
