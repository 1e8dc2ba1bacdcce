using System;
using Welnovel.Panel.Common;
using IModeInfo = Welnovel.Panel.Common.IModeInfo;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    /// <summary>
    /// Представляет информацию о методе
    /// </summary>
    internal class ModeInfo : IModeInfo
    {
        private readonly Params _parameters;

        /// <summary>
        /// Инициализирует новый экземпляр объекта <see cref="ModeInfo" />.
        /// </summary>
        /// <param name="parameters">Параметры метода</param>
        public ModeInfo(Params parameters)
        {
            _parameters = parameters;
        }

        /// <summary>
        /// Получить длину хроматографирования
        /// </summary>
        /// <param name="channel">Номер канала</param>
        /// <returns>Длина хроматографирования</returns>
        public double GetAnalysisTime(int channel)
        {
            // Channel is the "H" device number.
            Param analysisTime =_parameters["H", channel, "AnalysisTime"];
            // Returns NaN when the channel has no AnalysisTime parameter, so callers must test
            // with double.IsNaN rather than ==.
            return analysisTime == null? double.NaN : Convert.ToDouble(analysisTime.Assigned);
        }
    }
}
