/*
 * Enumerates twelve window function kinds, numbered implicitly from zero in declaration order.
 */
namespace Welnovel.Analytic31.MSDNoise
{
    /// <summary>
    /// Тип оконной функции.
    /// </summary>
    public enum WindowType
    {
        /// <summary>
        /// Being first, this has value zero and is the default for an unset field.
        /// </summary>
        RECTANGULAR_WINDOW,
        HANNING_WINDOW,
        WELCH_WINDOW,
        PARZEN_WINDOW,
        BARTLETT_WINDOW,
        HAMMING_WINDOW,
        BLACKMAN2_WINDOW,
        BLACKMAN3_WINDOW,
        BLACKMAN4_WINDOW,
        EXPONENTIAL_WINDOW,
        RIEMANN_WINDOW,
        BLACKMANHARRIS_WINDOW
    }
}
