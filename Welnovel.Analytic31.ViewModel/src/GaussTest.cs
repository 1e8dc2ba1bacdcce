/*
 * Runs two implementations of Gaussian smoothing on a seeded noisy sine. Test adds the raw curve
 * and each smoothed copy to the given channels, naming each result with its elapsed milliseconds.
 * Gauss shifts its window buffer and calls checkCancel once per window, while GaussEx keeps a ring
 * buffer. Both weight by a bell curve, divide by the weight sum, write in place and then Pad the
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.ViewModel
{
    static class GaussTest
    {
        public static void Test(Channels chans)
        {
            // The fixed seed gives every run the same input.
            var array = GenerateArray(100000).ToArray();

            // The copies keep the raw curve and give Gauss its own buffer; GaussEx then smooths
            // array itself.
            chans.Add(CreateChannel("Оригинал", array.ToArray()));
            var mod = array.ToArray();
            var hw = 10;

            var sw2 = Stopwatch.StartNew();
            Gauss(mod, hw, () => { });
            chans.Add(CreateChannel("Фильтр Оригинал  " + sw2.ElapsedMilliseconds, mod));


            sw2.Restart();
            GaussEx(array, hw);
            chans.Add(CreateChannel("Фильтр Модификация " + sw2.ElapsedMilliseconds, array));
           
        }

        private static Channel CreateChannel(string name, double[] samples)
        {
            return
                new Channel
                    {
                        Samples = { Data = samples, Frequency = 1 },
                        Name =  name,
                        IsIntegrable = true,
                        IsPermanent = true,
                    };
        }

        public static void GaussEx(IList<double> samples, int halfWidth)
        {
            var width = halfWidth * 2 + 1;
            // halfWidth 0 or below gives a width under 3, and a window longer than the data has no
            // full position; both leave samples unchanged.
            if ((width < 3) || (width > samples.Count))
            {
                return;
            }

            var coefs = new double[width];

            var total = 0.0;

            for (var i = -halfWidth; i <= halfWidth; i++)
            {
                // For halfWidth 10, the centre weight is 100 and i = ±10 gives 100·exp(-100/22) ≈
                // 1.06; the factor 100 cancels in value / total.
                var gaussValue = 100.0 * Math.Exp(-i * i / (0.22 * halfWidth * halfWidth));
                coefs[i + halfWidth] = gaussValue;
                total += gaussValue;
            }

            // current holds the raw window as a ring; start marks its oldest slot, so each step
            // replaces one value instead of shifting.
            var current = samples.Take(width).ToArray();
            int start = 0;
            int j = 0;
            while (true)
            {
                var value = 0.0;
                for (var i = 0; i < width; i++)
                {
                    // (i + start) mod width walks the ring from oldest to newest, lining the
                    // samples up with coefs.
                    value += current[(i + start + width) % width] * coefs[i];
                }

                samples[j + halfWidth] = value / total;

                // With 100000 samples and width 21, outputs land at indices 10 to 99989.
                if (j >= samples.Count - width ) break;
                // samples[j + width] is still raw, because writes have only reached index j +
                // halfWidth.
                current[(++start + width - 1) % width] = samples[j + width];
                j++;
            }

            Pad(samples, halfWidth);
        }

        public static void Gauss(IList<double> samples, int halfWidth, Action checkCancel)
        {
            var width = halfWidth * 2 + 1;
            if ((width < 3) || (width > samples.Count))
            {
                return;
            }

            var coefs = new double[width];

            var total = 0.0;

            for (var i = -halfWidth; i <= halfWidth; i++)
            {
                var gaussValue = 100.0 * Math.Exp(-i * i / (0.22 * halfWidth * halfWidth));
                coefs[i + halfWidth] = gaussValue;
                total += gaussValue;
            }

            var current = samples.Take(width).ToArray();
            for (int j = 0; j <= samples.Count - width; j++)
            {
                checkCancel();
                // Writes in place trail the read index j + width - 1, so the buffer only ever
                // takes raw values.
                Array.Copy(current, 1, current, 0, width - 1);
                current[width - 1] = samples[j + width - 1];

                var value = 0.0;
                for (var i = 0; i < width; i++)
                {
                    value += current[i] * coefs[i];
                }

                samples[j + halfWidth] = value / total;
            }
            Pad(samples, halfWidth);
        }

        /// <summary>
        /// Fills the halfWidth samples at each end, which no window centres on, with the nearest
        /// smoothed value.
        /// </summary>
        private static void Pad(IList<double> samples, int halfWidth)
        {
            var first = samples[halfWidth];
            for (var i = 0; i < halfWidth; i++)
            {
                samples[i] = first;
            }
            var last = samples[samples.Count - halfWidth - 1];
            for (var i = samples.Count - halfWidth; i < samples.Count; i++)
            {
                samples[i] = last;
            }
        }

        public static double[] GenerateArray(int count)
        {
            Random rnd = new Random(100);
            var result = new double[count];
            for (var i = 0; i < count; i++)
            {
                // A sine of amplitude 100 and a period of about 628 samples, plus uniform noise
                // between -5 and 5.
                result[i] = 100 * Math.Sin(i / 100.0) + Random(rnd, -5,5);
            }
            return result;
        }

        private static double Random(Random rnd, double min, double max)
        {
            return (max - min) * rnd.NextDouble() + min;
        }
    }
}
