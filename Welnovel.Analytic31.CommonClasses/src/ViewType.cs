/*
 * Identifies the panels and tabs of the chromatogram views, each shown with a Russian Description.
 * It also holds undescribed entries from NoView onward and four single-bit values for combining.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public enum ViewType
    {
        [Description("Информация")]
        Information,
        [Description("Режим и конфигурация")]
        ModeAndConfig,
        [Description("Режим")]
        Mode,
        [Description("Конфигурация")]
        Config,
        [Description("Каналы")]
        Channels,
        [Description("Компоненты")]
        Components,
        [Description("Градуировка")]
        Grad,
        [Description("Обработка")]
        Processing,
        [Description("Расчет-молярность")]
        Result,
        [Description("Расчет-Нормирование")]
        ResultMiddle,
        [Description("Масс-пик")]
        MSDComponents,
        [Description("Спектр")]
        MSDSpectr,
        [Description("Проверка качества спектра")]
        MSDQualityAnalyse,
        [Description("Фотометр")]
        PDASpectr,
        [Description("Отчет")]
        Report,
        [Description("Расширение")]
        Extensions,
        [Description("Выбранные каналы")]
        SelectedChannels,
        // Views Analytic31View names (hot keys, middle mode, spectrum export); the four flags
        // together mark a hot key that holds no view.
        NoView,
        Experimental,
        DataReportSpectr,
        Identification,
        NistResult,
        FReportResult,
        /// <summary>
        /// ListGraphic through Source each hold one bit, from 0x100 up to 0x800, above every
        /// sequential member (Information 0 through FReportResult 22). An OR such as Grad | Table
        /// therefore gives 0x406 with both parts still separable, and all four ORed give 0xF00. No
        /// [Flags] attribute is applied, so ToString on 0x406 prints 1030.
        /// </summary>
        ListGraphic = 0x100,
        Graphic = 0x200,
        Table = 0x400,
        Source = 0x800
    }
}
