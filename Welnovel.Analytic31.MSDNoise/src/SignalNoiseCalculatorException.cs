using System;
using Welnovel.Analytic31.MSDNoise.Properties;

namespace Welnovel.Analytic31.MSDNoise
{
    /// <summary>
    /// Ошибка при вычислениии сигнал/шум.
    /// </summary>
    public class SignalNoiseCalculatorException : Exception
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="message">Текст ошибки.</param>
        public SignalNoiseCalculatorException(string message)
            : base(Resources.SignalNoiseCalculatorException_SignalNoiseCalculatorException_SignalNoiseCalculator__ + message)
        {
        }
    }
}
