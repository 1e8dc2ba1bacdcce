namespace Welnovel.Analytic31.MSDNoise
{
    using Chromatogram.Model;

    /// <summary>
    /// Определяет рендеринг канала
    /// </summary>
    public class RenderChannel : IReportRender
    {
        private readonly ISQResult _result;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RenderChannel"/> с заданными параметрами
        /// </summary>
        /// <param name="result">Результат анализа и отображение канала</param>
        public RenderChannel(ISQResult result)
        {
            _result = result;
        }

        /// <summary>
        /// The noise interval bounds come from the analysis result, in minutes, the same units as
        /// the channel times.
        /// </summary>
        private double StartNoiseTime
        {
            get { return _result.StartNoiseTime; }
        }

        private double EndNoiseTime
        {
            get { return _result.EndNoiseTime; }
        }
    }
}
