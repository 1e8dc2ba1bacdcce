namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Стадии калибровки иглы автосемплера
    /// </summary>
    public enum CalibrationStages
    {
        /// <summary>
        /// Ожидание изменения настроек
        /// </summary>
        CompleteCalibration=1,

        /// <summary>
        /// Отменено 
        /// </summary>
        CancelCalibration=2,
        
        /// <summary>
        /// Порт 1
        /// </summary>
        Vial1CalibrationPosition=3,

        /// <summary>
        /// Порт 61
        /// </summary>
        Vial61CalibrationPosition=4,
        
        /// <summary>
        /// Флакон с растворителем А
        /// </summary>
        SolventACalibrationPosition=5,
        
        /// <summary>
        /// Флакон с растворителем С
        /// </summary>
        SolventCCalibrationPosition=6,
        
        /// <summary>
        ///  Порт на отработанную пробу
        /// </summary>
        WashingPortCalibrationPosition=7,

        /// <summary>
        /// Кран
        /// </summary>
        TapCalibrationPosition=8

    }
}
