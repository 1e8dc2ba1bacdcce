namespace Welnovel.Analytic31.Combine.SettingsEdit
{
    /// <summary>
    /// Отбор хроматограмм проекта в окне выбора дополнительных хроматограмм.
    /// </summary>
    public enum ChromatogramSelectorFilter
    {
        All,
        Calibration,
        Blank,
        Control,
        Units,
        Standard,
        CalibrationControl,
        SimulatedDistillationStandard
    }

    /// <summary>
    /// Выбранная хроматограмма: номер и имя файла.
    /// </summary>
    public class ChromatogramIdEx
    {
        public int Number { get; set; }

        public string File { get; set; }
    }
}
