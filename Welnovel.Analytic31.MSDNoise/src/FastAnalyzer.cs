/*
 * Supplies the windowing and smoothing steps used on traces. MakeWindow fills an array with the
 * coefficients of a chosen window shape, NormalizeFilterWindow scales them so they sum to one, and
 * FilterByWin applies them as a centred moving weighted sum. CutAndFilter in MSDNoiseCopyPaste
 * calls them in that order with a rectangular window, which gives a plain moving average. The
 * class is static and keeps no state.
 */
using System;
using System.Linq;

namespace Welnovel.Analytic31.MSDNoise
{
    public static class FastAnalyzer
    {
        /// <summary>
        /// Allocates window with size entries and fills it for the given type; a type not listed
        /// leaves every entry at zero. The coefficients are computed in single precision. Most
        /// shapes fill both ends together, with i counting up from the start and j counting down
        /// from the end until the middle, so the result is symmetric; these mirrored shapes need
        /// size of at least 1. Rectangular and Blackman-Harris fill each index directly.
        /// </summary>
        public static void MakeWindow(WindowType type, int size, out double[] window)
        {
            window = new double[size];
            int i, j;
            float phi;
            int Wsize_half = size / 2;
            int Wsize_half2 = (size + 1) / 2;
            int Wsize_half1 = (size - 1) / 2;
            // 8·atan(1) is 2π, and ratio is the phase step per sample, so the cosine shapes
            // advance through one full period across size samples.
            float twoPi = 8.0f * (float)Math.Atan(1);
            float ratio = twoPi / size;
            float d = 1.0f / Wsize_half;
            float e = ((float)Math.Log(2.0) / Wsize_half + 1); 
            float tau = 1.0f;
            switch (type)
            {
                case WindowType.RECTANGULAR_WINDOW:     
                    for (i = 0; i < size; i++)
                    {
                        window[i] = 1;
                    }
                    break;
                case WindowType.HANNING_WINDOW:     
                    for (i = 0, j = size - 1, phi = 0; i <= Wsize_half; i++, j--, phi += ratio)
                    {
                        window[j] = window[i] = 0.5f - 0.5f * (float)Math.Cos(phi);
                    }
                    break;
                case WindowType.WELCH_WINDOW:     
                    for (i = 0, j = size - 1; i <= Wsize_half; i++, j--)
                    {
                        window[j] = window[i] = 1 - (float)Math.Pow((float)(i - Wsize_half1) / (float)Wsize_half2, 2);
                    }
                    break;
                case WindowType.PARZEN_WINDOW:     
                    for (i = 0, j = size - 1; i <= Wsize_half; i++, j--)
                    {
                        window[j] = window[i] = 1 - Math.Abs((float)(i - Wsize_half1) / (float)Wsize_half2);
                    }
                    break;
                // Bartlett rises linearly in steps of 1/(size/2), from 0 at the edges to 1 at the
                // middle: size 5 gives 0, 0.5, 1, 0.5, 0.
                case WindowType.BARTLETT_WINDOW:     
                    for (i = 0, j = size - 1, phi = 0; i <= Wsize_half; i++, j--, phi += d)
                    {
                        window[j] = window[i] = phi;
                    }
                    break;
                case WindowType.HAMMING_WINDOW:     
                    for (i = 0, j = size - 1, phi = 0; i <= Wsize_half; i++, j--, phi += ratio)
                    {
                        window[j] = window[i] = 0.54f - 0.46f * (float)Math.Cos(phi);
                    }
                    break;
                case WindowType.BLACKMAN2_WINDOW:     
                    for (i = 0, j = size - 1, phi = 0; i <= Wsize_half; i++, j--, phi += ratio)
                    {
                        float cos = (float)Math.Cos(phi);
                        window[j] = window[i] = 0.34401f + cos * (-(0.49755f) + cos * (0.15844f));
                    }
                    break;
                case WindowType.BLACKMAN3_WINDOW:     
                    for (i = 0, j = size - 1, phi = 0; i <= Wsize_half; i++, j--, phi += ratio)
                    {
                        float cos = (float)Math.Cos(phi);
                        window[j] = window[i] = 0.21747f + cos * (-(0.45325f) + cos * ((0.28256f) - cos * (0.04672f)));
                    }
                    break;
                case WindowType.BLACKMAN4_WINDOW:     
                    for (i = 0, j = size - 1, phi = 0; i <= Wsize_half; i++, j--, phi += ratio)
                    {
                        float cos = (float)Math.Cos(phi);
                        window[j] = window[i] = 0.084037f + cos * (-(0.29145f) + cos * ((0.375696f) + cos * (-(0.20762f) + cos * (0.041194f))));
                    }
                    break;
                // Exponential starts at 0 at the edges and grows geometrically toward the middle:
                // tau is multiplied by e on each step, where e = ln 2/(size/2) + 1.
                case WindowType.EXPONENTIAL_WINDOW:     
                    for (i = 0, j = size - 1; i <= Wsize_half; i++, j--)
                    {
                        window[j] = window[i] = tau - 1.0f;
                        tau *= e;
                    }
                    break;
                case WindowType.RIEMANN_WINDOW:     
                    float r1 = twoPi / size;
                    for (i = 0, j = size - 1; i <= Wsize_half; i++, j--)
                    {
                        // At the middle tx would be 0, so sin(tx)/tx is set to its limit of 1
                        // instead of dividing by zero.
                        if (i == Wsize_half)
                        {
                            window[j] = window[i] = 1;
                        }
                        else
                        {
                            float tx = r1 * (Wsize_half - i);
                            window[i] = (float)Math.Sin(tx) / tx;
                            window[j] = window[i];
                        }
                    }
                    break;
                case WindowType.BLACKMANHARRIS_WINDOW:
                    float a0 = (float)0.35875;
                    float a1 = (float)0.48829;
                    float a2 = (float)0.14128;
                    float a3 = (float)0.01168;
                    // Blackman-Harris samples each point at i + 0.5, half a step off the grid, and
                    // is not mirrored.
                    for (i = 0; i < size; i++)
                    {
                        window[i] = (a0 - a1 * (float)Math.Cos(twoPi * (float)(i + 0.5) / size) + a2 * (float)Math.Cos(2.0 * twoPi * (float)(i + 0.5) / size) - a3 * (float)Math.Cos(3.0 * twoPi * (float)(i + 0.5) / size));
                    }
                    break;
                default: 
                    break;
            }
        }

        /// <summary>
        /// Divides each weight by the total, so the weights sum to one and filtering keeps the
        /// signal level; for example, three ones become 1/3 each. A total of zero gives NaN or
        /// infinite weights.
        /// </summary>
        public static void NormalizeFilterWindow(ref double[] win)
        {
            double sum = win.Sum();
            for (int i = 0; i < win.Length; ++i)
            {
                win[i] = win[i] / sum;
            }
        }

        /// <summary>
        /// Sets outAr[i] to the sum of win[j]·ar[i - cen + j], with cen = win.Length / 2, for each
        /// i whose full window fits inside ar; the first and last cen outputs stay 0. For example,
        /// ar of length 7 with a 3-point window fills indices 1..5. A negative precision keeps the
        /// full values, and any other precision rounds each value to that many decimals. With an
        /// even window length the window reaches one point further left than right.
        /// </summary>
        public static void FilterByWin(double[] ar, double[] win, out double[] outAr, int precision = -1)
        {
            outAr = new double[ar.Length];
            int winLength = win.Length;
            int _cen = Convert.ToInt32(Math.Floor((double)((double)winLength / 2)));
            for (int i = _cen; i < ar.Length - _cen; i++)
            {
                double value = 0;
                int temp = i - _cen;
                for (int j = 0; j < winLength; j++)
                {
                    value += (win[j] * ar[temp + j]);
                }
                outAr[i] = (precision <= -1) ? value : Math.Round(value, precision);
            }
        }
    }
}
