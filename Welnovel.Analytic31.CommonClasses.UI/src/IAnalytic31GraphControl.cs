using System.Collections.Generic;
using System.Drawing;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    /// <summary>
    /// Управление графиком.
    /// </summary>
    public interface IAnalytic31GraphControl : IMarker, IAnalyticRecordRedrawControl, IAnalytic31ViewControl
    {
        /// <summary>
        /// Флаг, устонавливающий режим работы основного графика.
        /// </summary>
        bool MSDMode { get; set; }

        /// <summary>
        /// Установить режим работы в основного окна. Влияет на некоторые из функций.
        /// </summary>
        /// <param name="value"></param>
        void SetMain(bool value);
        /// <summary>
        /// Максимум по x.
        /// </summary>
        double MaxX { get;  }
        /// <summary>
        /// Максимум по y.
        /// </summary>
        double MaxY { get; }
        /// <summary>
        /// Минимум по x.
        /// </summary>
        double MinX { get; }
        /// <summary>
        /// Минимум по y.
        /// </summary>
        double MinY { get; }

        /// <summary>
        /// Включить-выключить режим добавления вычитания шума.
        /// </summary>
        /// <param name="flg">Флаг вкл-выкл.</param>
        void SetNoiseSubstractionMode(bool flg);

        /// <summary>
        /// Канал для отображения дополнительной информации о каналах.
        /// </summary>
        Channel ActiveChannel { get; set; }

        /// <summary>
        /// Отображать подписи только для <see cref="ActiveChannel"/>.
        /// </summary>
        bool IsSingleChannelView { get; set; }

        /// <summary>
        /// Список отображаемых в данный момент каналов.
        /// </summary>
        IEnumerable<Channel> VisibleChannels { get; }
        /// <summary>
        /// Рисование графика в виде растра.
        /// </summary>
        /// <param name="chromatogram">Хроматограмма.</param>
        /// <param name="projectSettings">Настройки проекта.</param>
        /// <param name="projectSettingsUI"> Настройки рисования проекта.</param>
        /// <returns></returns>
        Bitmap RenderAsBitmap(Chromatogram.Model.Chromatogram chromatogram, ProjectSettings projectSettings, ProjectSettingsUI projectSettingsUI);
        /// <summary>
        /// Устанавливает признак того, что маркер реализует спектр.
        /// </summary>
        bool IsSpectrMarker { get; set; }
    }
}
