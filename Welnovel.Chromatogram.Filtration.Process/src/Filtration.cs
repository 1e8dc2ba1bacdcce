/*
 * Smooths a list of samples in place, calling checkCancel once per output sample so the caller can
 * abort by throwing. Median and Gauss slide a window of 2*halfWidth+1 samples and write each
 * result to its centre. Pad then copies the first and last results over the halfWidth edge samples
 * that no window centre reaches. SecondOrder runs one recursive pass from front to back. Hamming
 * chooses a cutoff for each sample from local noise measures, applies a tapered sinc kernel to a
 * 33-sample history, and then realigns the output by 16 samples and blends both ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Filtration.Process
{
    public static class Filtration
    {
        /// <summary>
        /// 中值滤波器
        /// </summary>
        /// <param name="samples"></param>
        /// <param name="halfWidth"></param>
        public static void Median(IList<double> samples, int halfWidth, Action checkCancel)
        {
            // For example, halfWidth 2 gives a window of 5 samples.
            var fullWidth = halfWidth * 2 + 1;
            // A halfWidth below 1, or a window longer than the data, leaves the samples untouched
            // and also skips Pad.
            if (fullWidth < 3 || fullWidth > samples.Count)
                return;

            var buffer = new double[fullWidth];
            // xs starts with a dummy 0 followed by the first fullWidth-1 samples. Each pass shifts
            // it left and appends the next sample, so it always holds the unfiltered values
            // samples[i..i+fullWidth-1]. This matters because earlier outputs have already
            // overwritten the list.
            var xs = new double[] { 0 }.Concat(samples.Take(fullWidth - 1)).ToArray();
            for (int i = 0; i <= samples.Count - fullWidth; i++)
            {
                checkCancel();

                Array.Copy(xs, 1, xs, 0, fullWidth - 1);
                xs[fullWidth - 1] = samples[i + fullWidth - 1];

                Array.Copy(xs, buffer, fullWidth);
                // Sorting a copy keeps xs in time order. With window 3,9,1,7,5 the sorted buffer
                // is 1,3,5,7,9, and index halfWidth 2 gives the median 5.
                Array.Sort(buffer);
                samples[i + halfWidth] = buffer[halfWidth];
            }

            Pad(samples, halfWidth);
        }

        /// <summary>
        /// 高斯滤波器
        /// </summary>
        /// <param name="samples"></param>
        /// <param name="halfWidth"></param>
        public static void Gauss(IList<double> samples, int halfWidth, Action checkCancel)
        {
            var fullWidth = halfWidth * 2 + 1;
            if (fullWidth < 3 || fullWidth > samples.Count)
                return;

            var weights = new double[fullWidth];
            var totalWeight = 0d;
            for (int i = -halfWidth; i <= halfWidth; i++)
            {
                // The weight peaks at 100 in the centre. For halfWidth 2, the weights are about
                // 32.1 at i=±1 and 1.06 at i=±2, for a total of about 166.3. The factor 100
                // cancels in the division below.
                var weight = 100d * System.Math.Exp(-i * i / (0.22 * halfWidth * halfWidth));
                weights[i + halfWidth] = weight;
                totalWeight += weight;
            }

            // This is the same shadow window as in Median, so each weighted sum uses only
            // unfiltered values.
            var xs = new double[] { 0 }.Concat(samples.Take(fullWidth - 1)).ToArray();
            for (int i = 0; i <= samples.Count - fullWidth; i++)
            {
                checkCancel();

                Array.Copy(xs, 1, xs, 0, fullWidth - 1);
                xs[fullWidth - 1] = samples[i + fullWidth - 1];

                var total = 0d;
                for (int j = 0; j < fullWidth; j++)
                {
                    total += xs[j] * weights[j];
                }

                // Dividing by totalWeight makes the weights sum to 1, so a constant signal passes
                // through unchanged.
                samples[i + halfWidth] = total / totalWeight;
            }

            Pad(samples, halfWidth);
        }

        private static void Pad(IList<double> samples, int halfWidth)
        {
            // samples[halfWidth] is the first filtered value, and it fills indices 0..halfWidth-1.
            // Callers have already ensured that Count >= 2*halfWidth+1.
            var data = samples[halfWidth];
            for (int i = 0; i < halfWidth; i++)
                samples[i] = data;

            // The last filtered value sits at Count-halfWidth-1 and fills the trailing halfWidth
            // samples.
            data = samples[samples.Count - halfWidth - 1];
            for (int i = samples.Count - halfWidth; i < samples.Count; i++)
                samples[i] = data;
        }

        /// <summary>
        /// 二阶巴特沃兹滤波器
        /// </summary>
        /// <param name="samples"></param>
        /// <param name="frequency"></param>
        public static void SecondOrder(IList<double> samples, double frequency, Action checkCancel)
        {
            if (samples == null || !samples.Any())
                return;

            // frequency is the cutoff as a fraction of the sample rate. Zero or a negative value
            // returns without changes.
            if (frequency <= 0)
                return;

            // omega rises from 0 toward infinity as frequency goes from 0 to 0.5, and omega2 falls
            // from 1 to -1. For example, frequency 0.25 gives omega 1 and omega2 0.
            var omega = Math.Tan(Math.PI * frequency);
            var omega2 = (1 - omega * omega) / (1 + omega * omega);
            var buffer = new double[3];
            // Seeding the history with a quarter of the first sample starts a constant input x at
            // steady state. buffer[2] works out to 0.4x(1-omega2)+0.4x*omega2-0.15x = x/4, so the
            // output is x/4+x/4+x/2 = x.
            buffer[0] = buffer[1] = samples[0] / 4;
            for (int i = 0; i < samples.Count; i++)
            {
                checkCancel();

                buffer[2] = 0.25 * samples[i] * (1 - omega2) * 1.6 + buffer[1] * omega2 * 1.6 - buffer[0] * 0.6;
                // The output combines the three latest intermediate values with weights 1, 2 and 1
                // before the history shifts by one.
                samples[i] = buffer[2] + buffer[0] + buffer[1] * 2;
                buffer[0] = buffer[1];
                buffer[1] = buffer[2];
            }
        }

        /// <summary>
        /// 汉明滤波器
        /// </summary>
        /// <param name="samples"></param>
        public static void Hamming(IList<double> samples, Action checkCancel)
        {
            int nCount = samples.Count;
            // The adaptive kernel needs a full 33-sample history, so shorter series are left
            // unchanged.
            if (nCount == 0 || nCount < 33)
                return;

            // data[ij] holds the estimate for the history centre, which is sample ij-16. The 16
            // extra slots take the end blend, and the final copy shifts everything back by 16.
            double[] data = new double[nCount + 16];
            double[] buf = new double[33];
            double[] hamming = new double[33];
            double oldsigma = 0.5;
            double tempsigma = 0.5;
            double sigma = 0.05;
            double oldUbound = 0.05;

            // Hamming taper over n=0..32: it is 0.08 at both ends and 1 at the centre n=16.
            for (int i = -16; i <= 16; i++)
                hamming[i + 16] = 0.54 - 0.46 * Math.Cos(2 * Math.PI * (i + 16) / 32.0);

            double[,] FreMap = new double[36, 33];

            // Row i-5 holds a sinc kernel for cutoff c=i*0.01, so the rows run from 0.05 to 0.40.
            // Off-centre taps equal sin(πjc)/(πj), and the centre tap is c.
            for (int i = 5; i <= 40; i++)
            {
                for (int j = -16; j <= 16; j++)
                {
                    if (j == 0)
                        FreMap[i - 5, j + 16] = i * 0.01;
                    else
                        FreMap[i - 5, j + 16] = Math.Sin(Math.PI * j * i * 0.01) * i * 0.01 / (Math.PI * j * i * 0.01);
                }
            }

            // OrigData is the raw history of the last 33 samples, seeded with samples[0] so the
            // running means below start out exact.
            double[] OrigData = new double[33];
            double fouth = samples[0];
            double temp;
            double avr;
            double fir;
            double sec;
            double avrabs;
            double fouravr;
            double rate1;
            double rate2;
            double fn;

            for (int i = 0; i < 33; i++)
            {
                OrigData[i] = fouth;
            }

            double tfirst = fouth;
            double tsecond = fouth;
            double tthird = fouth;
            double tfouth = fouth;
            double tavr = fouth;

            for (int ij = 0; ij < nCount; ij++)
            {
                fouth = samples[ij];
                // These are sliding means over consecutive history segments of 8, 5, 7, 5 and 8
                // samples. Each adds its entering value and drops its leaving value, and temp
                // averages the five.
                tfirst += (OrigData[8] - OrigData[0]) / 8;
                tsecond += (OrigData[13] - OrigData[8]) / 5;
                tthird += (OrigData[20] - OrigData[13]) / 7;
                tfouth += (OrigData[25] - OrigData[20]) / 5;
                tavr += (fouth - OrigData[25]) / 8;		//时域一阶平均矩滤波
                temp = (tfirst + tsecond + tthird + tfouth + tavr) / 5;

                for (int i = 0; i < 32; i++)
                {
                    OrigData[i] = OrigData[i + 1];
                }

                OrigData[32] = fouth;
                fir = Math.Abs(tfirst - tthird);
                sec = Math.Abs(tthird - tavr);

                // Substituting 1.5 when IsZero(1e-15) holds for the divisor puts the ratio outside
                // the 0.99–1.01 band tested later.
                if (tthird.IsZero(1e-15))
                    rate1 = 1.5;
                else
                    rate1 = Math.Abs(tfirst / tthird);

                if (tavr.IsZero(1e-15))
                    rate2 = 1.5;
                else
                    rate2 = Math.Abs(tthird / tavr);

                // At ij 32 the history first holds 33 real samples. Its mean absolute deviation
                // from temp, times 2.2, sets the threshold oldsigma when above 0.02; otherwise
                // oldsigma stays at 0.5.
                if (ij == 32)
                {
                    avr = 0;
                    for (int i = 0; i < 33; i++)
                        avr += Math.Abs(OrigData[i] - temp);

                    avr = avr / 33;
                    if (avr > 0.02)
                        oldsigma = avr * 2.2;
                }

                if (ij > 32) 	//因前32个点用于初始化
                {
                    // When the early, middle and late segment means agree within 1%, the stretch
                    // counts as flat. The threshold is then re-estimated and blended as 0.54 new
                    // plus 0.46 previous.
                    if ((rate1 > 0.99 && rate1 < 1.01) && (rate2 > 0.99 && rate2 < 1.01))
                    {
                        avr = 0;
                        for (int i = 0; i < 33; i++)
                            avr += Math.Abs(OrigData[i] - temp);

                        avr = avr / 33;

                        if (avr > 0.02)
                        {
                            avrabs = avr * 2.2;
                            oldsigma = 0.54 * avrabs + 0.46 * tempsigma;
                        }
                    }

                    tempsigma = oldsigma;

                    int nm;
                    // fn and fouravr measure how far the oldest and newest segment means sit from
                    // the two samples at each end of the history.
                    fn = Math.Abs(tfirst - (OrigData[0] + OrigData[1]) / 2);
                    fouravr = Math.Abs(tavr - (OrigData[32] + OrigData[31]) / 2);

                    // The cutoff changes as follows. If both ends are within the threshold and the
                    // middle segments differ, it rises by 0.012. If everything is within the
                    // threshold, it is divided by 1.5. If only the oldest end exceeds it, it stays
                    // the same. If the newest end exceeds it, it grows by 1.5 times.
                    if (fouravr <= oldsigma)
                    {
                        if (fn <= oldsigma)
                        {
                            if (fir > oldsigma || sec > oldsigma)
                                sigma = oldUbound + 0.012;
                            else
                                sigma = oldUbound / 1.5;
                        }
                        else
                            sigma = oldUbound;
                    }
                    else
                        sigma *= 1.5;

                    // The clamp keeps the cutoff inside FreMap's 0.05–0.40 range.
                    if (sigma < 0.05)
                        sigma = 0.05;
                    else if (sigma > 0.4)
                        sigma = 0.4;
                    oldUbound = sigma;

                    // For example, sigma 0.173 gives (int)17.3 - 5 = row 12, which is cutoff 0.17.
                    nm = (int)(sigma * 100) - 5;
                    for (int i = 0; i <= 32; i++)
                    {
                        // The value left in data[ij] comes from the last pass, when all 33 taps
                        // are set. Because temp is removed before the sum and added back after, a
                        // constant signal equal to temp comes out unchanged.
                        buf[i] = hamming[i] * FreMap[nm, i];
                        data[ij] = 0;
                        for (int j = 0; j < 33; j++)
                        {
                            double temp1 = OrigData[j] - temp;
                            data[ij] += (temp1 * buf[j]);
                        }

                        data[ij] += temp;
                    }
                }
            }

            // The first 33 slots are never written by the loop. They become running means of the
            // leading samples, so samples 2, 4, 6 give 2, 3, 4.
            data[0] = samples[0];
            for (int i = 1; i < 33; i++)
                data[i] = (data[i - 1] * i + samples[i]) / (i + 1);

            // The last 16 slots get the same running mean built backward from the final sample.
            data[nCount + 16 - 1] = samples[nCount - 1];
            for (int i = 1; i < 16; i++)
                data[nCount + 16 - i - 1] = (data[nCount + 16 - i] * i + samples[nCount - i - 1]) / (i + 1);

            for (int i = 0; i < samples.Count; i++)
                samples[i] = data[i + 16];
        }
    }
}
