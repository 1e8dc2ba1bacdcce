/*
 * Smooths a series in place with a normalized four-term Blackman-Harris window of width
 * 2*halfWidth+1. Run rebuilds the weights only when the width changes. It then copies the input
 * into a buffer, convolves the buffer with the weights into a result list and writes the result
 * back over the input. All three lists are fields reused by every call on the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Msd.Communication.Helpers
{
    public class BlackmanHarrisFilter
    {
        private readonly List<double> _weightCoeffs = new List<double>(1024);
        private readonly List<double> _buffer = new List<double>(1024);
        private readonly List<double> _result = new List<double>(1024);

        private static void CalcWeightCoeffs(IList<double> coeffs, int size)
        {
            const double a0 = 0.35875;
            const double a1 = 0.48829;
            const double a2 = 0.14128;
            const double a3 = 0.01168;

            coeffs.Clear();
            // With n = size-1, x runs from 0 to 2π, so both ends of the window get the same small
            // weight and the middle gets the largest.
            var n = size - 1.0;
            for (var i = 0; i < size; i++)
            {
                var x = 2 * Math.PI / n * i;
                coeffs.Add(a0 - a1 * Math.Cos(x) + a2 * Math.Cos(2 * x) - a3 * Math.Cos(3 * x));
            }

            // Dividing by the sum makes the weights add up to 1, so a constant series comes out
            // unchanged.
            var sum = coeffs.Sum();
            for (var i = 0; i < coeffs.Count; i++)
            {
                coeffs[i] /= sum;
            }
        }

        private static void CalcConvolution(IList<double> values, IList<double> coeffs, ICollection<double> result)
        {
            result.Clear();
            var halfWidth = (coeffs.Count - 1) / 2;
            for (var i = 0; i < values.Count; i++)
            {
                var sum = 0.0;
                for (var j = 0; j < coeffs.Count; j++)
                {
                    var p = i - halfWidth + j;
                    // Indices past either end are clamped to the first or last sample, which
                    // repeats edge values instead of padding with zeros. With halfWidth 2, output
                    // 0 uses values[0] three times, then values[1] and values[2].
                    if (p < 0)
                    {
                        p = 0;
                    }
                    if (p >= values.Count)
                    {
                        p = values.Count - 1;
                    }
                    sum += coeffs[j] * values[p];
                }
                result.Add(sum);
            }
        }

        public void Run(IList<double> values, int halfWidth)
        {
            // A half width of zero or less leaves values untouched.
            if (halfWidth <= 0)
            {
                return;
            }

            if (halfWidth * 2 + 1 != _weightCoeffs.Count)
            {
                CalcWeightCoeffs(_weightCoeffs, halfWidth * 2 + 1);
            }
            _buffer.Clear();
            // A copy is needed because the result is written back into values.
            _buffer.AddRange(values);

            CalcConvolution(_buffer, _weightCoeffs, _result);
            for (var i = 0; i < _result.Count; i++)
            {
                values[i] = _result[i];
            }
        }
    }
}
