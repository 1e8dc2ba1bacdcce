using System;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    /// <summary>
    /// Спектр.
    /// </summary>
    public interface IAnalytic31SpectrControl : IAnalytic31ViewControl
    {
        /// <summary>
        /// Данные, относящиеся к настройкам отображения спектра MS.
        /// </summary>
        SpectrSettings SpectrSettings { get; set; }

        /// <summary>
        /// Вывод спектра.
        /// </summary>
        /// <param name="spectr"></param>
        void SetSpectrum(SpectrResult spectr);
        /// <summary>
        /// Вывести текст в нижнюю строку.
        /// </summary>
        /// <param name="text">Выводимый текст.</param>
        void SetProgressText(string text);

        /// <summary>
        /// Sets the function that computes the peaks of a spectrum result for display.
        /// </summary>
        void SetPeakCalc(Func<SpectrResult, SpectrPeak[]> func);
    }
}
