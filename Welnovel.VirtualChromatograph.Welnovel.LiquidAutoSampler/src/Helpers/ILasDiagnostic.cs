
namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    #region Диагностика автосемплера

    /// <summary>
    ///     Диагностика автосемплера
    /// </summary>
    public interface ILasDiagnostic
    {
        /// <summary>
        ///     Контроль напряжения 5V
        /// </summary>
        bool DevicePlusFiveVoltsTest { get; set; }

        /// <summary>
        ///     Контроль напряжения 12V
        /// </summary>
        bool DevicePlusTwelveVoltsTest { get; set; }

        /// <summary>
        ///     Контроль напряжения 24V
        /// </summary>
        bool DevicePlusTwentyfourVoltsTest { get; set; }

        /// <summary>
        ///     Контроль оси X
        /// </summary>
        bool XAxiTest { get; set; }

        /// <summary>
        ///     Контроль оси У
        /// </summary>
        bool YAxiTest { get; set; }

        /// <summary>
        ///     Холостой ход иглы шприца
        /// </summary>
        bool ThickIdleMoveTest { get; set; }

        /// <summary>
        ///     Холостой ход внутренней иглы
        /// </summary>
        bool ThinIdleMoveTest { get; set; }

        /// <summary>
        ///     Контроль сенсора
        /// </summary>
        bool TouchSensorTest { get; set; }

        /// <summary>
        ///     Контроль крана
        /// </summary>
        bool TapPositionTest { get; set; }
    }
    #endregion
}
