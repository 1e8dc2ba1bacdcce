/*
 * Turns chromatogram traces and mass scans into the parts of an MSD noise check. CutAndFilter
 * copies a slice of a trace and can boxcar-smooth it through FastAnalyzer.
 * CalcSignalNoiseWithoutUI asks GetNoiseArea for the quietest window and passes that window to
 * SignalNoiseCalculator to get a baseline and a sigma. ShowSpectrum averages three scans around a
 * peak and ten background scans with GetAvgScans, joins their mass ranges, and has
 * SubtractScanFromScan remove the background per unit mass on an integer axis built by
 * GetArXasDSQ. All members are static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.MSDNoise
{
    using Welnovel.A4MSD.Data;
    using Welnovel.Analytic31.Calculation;

    public static class MSDNoiseCopyPaste
    {
        #region 3个UI切换过来的代码
        /// <summary>
        /// Returns the endIndex - startIndex + 1 values of minDiapAr starting at startIndex,
        /// smoothed by a 3-, 5- or 7-point moving average; any other smoothing value returns the
        /// slice unchanged. Both indices must lie inside minDiapAr, and endIndex must not be below
        /// startIndex.
        /// </summary>
        public static double[] CutAndFilter(
            double[] minDiapAr,
            int startIndex, int endIndex,
            SignalSmooting smooting)
        {
            int boxcarCount = 0;
            switch (smooting)
            {
                case SignalSmooting.Boxсar3:
                    {
                        boxcarCount = 3;
                        break;
                    }
                case SignalSmooting.Boxсar5:
                    {
                        boxcarCount = 5;
                        break;
                    }
                case SignalSmooting.Boxсar7:
                    {
                        boxcarCount = 7;
                        break;
                    }
            }

            double[] arrFilter = new double[endIndex - startIndex + 1];
            if (boxcarCount != 0)
            {
                // The slice is padded with delta points on each side, so the centred filter, which
                // reaches delta points either way, produces a value for every slice point. For
                // example, Boxcar5 gives delta 2 and a buffer four entries longer than the slice.
                int delta = boxcarCount / 2;
                double[] arTemp = new double[endIndex - startIndex + 1 + 2 * delta];
                Array.Copy(minDiapAr, startIndex, arTemp, delta, endIndex - startIndex + 1);
                for (int i = 1; i <= delta; i++)
                {
                    // Real neighbours are used where they exist. Before index 0, each pad cell is
                    // the mean of the delta buffer cells just inside it. With delta 2 and
                    // startIndex 0, cell 1 becomes the mean of the first two slice values, and
                    // cell 0 then becomes the mean of cell 1 and the first slice value.
                    if ((startIndex - i) >= 0)
                    {
                        arTemp[delta - i] = (float)minDiapAr[startIndex - i];
                    }
                    else
                    {
                        double value = 0;
                        for (int j = (delta - i + 1); j < (delta - i + 1 + delta); j++)
                        {
                            value += arTemp[j];
                        }
                        value /= delta;
                        arTemp[delta - i] = value;
                    }
                    // The right edge works the same way: past the end of minDiapAr, each pad cell
                    // is the mean of the delta cells just before it.
                    if ((endIndex + i) < minDiapAr.Length)
                    {
                        arTemp[arTemp.Length - 1 - delta + i] = (float)minDiapAr[endIndex + i];
                    }
                    else
                    {
                        double value = 0;
                        for (int j = (arTemp.Length - 1 - delta + i - 1); j > (arTemp.Length - 1 - delta + i - 1 - delta); j--)
                        {
                            value += arTemp[j];
                        }
                        value /= delta;
                        arTemp[arTemp.Length - 1 - delta + i] = value;
                    }
                }
                double[] win;
                // A normalized rectangular window gives every point the weight 1/boxcarCount, so
                // the filter is a plain average.
                FastAnalyzer.MakeWindow(WindowType.RECTANGULAR_WINDOW, boxcarCount, out win);
                FastAnalyzer.NormalizeFilterWindow(ref win);
                double[] arrFilterIn;
                FastAnalyzer.FilterByWin(arTemp, win, out arrFilterIn);
                // FilterByWin leaves the first and last delta outputs at zero. The copy starts at
                // delta and takes exactly the slice length, so only fully computed values are
                // returned.
                Array.Copy(arrFilterIn, delta, arrFilter, 0, endIndex - startIndex + 1);
            }
            else
            {
                Array.Copy(minDiapAr, startIndex, arrFilter, 0, endIndex - startIndex + 1);
            }

            return arrFilter;
        }

        /// <summary>
        /// Signal-to-noise uses the quietest window of count points as the noise region; the result
        /// is (max - baseline) / sigma.
        /// </summary>
        public static double CalcSignalNoiseWithoutUI(double[] ar, int count, bool isStd)
        {
            int startNoiseArea, endNoiseArea;
            // count is the width of the noise window, and isStd chooses whether the window with
            // the lowest standard deviation or the one with the lowest sum is used.
            MSDNoiseCopyPaste.GetNoiseArea(ar, count, isStd, out startNoiseArea, out endNoiseArea);
            SignalNoiseCalculator signalNoiseCalculator = new SignalNoiseCalculator();
            signalNoiseCalculator.Init();
            double baseline;
            double sigma;
            signalNoiseCalculator.GetSignalNoise(ar,
                startNoiseArea, endNoiseArea,
                out sigma, out baseline);
            // The peak is the maximum over the whole array, including the noise window; an empty
            // array makes Max throw.
            double sn = (ar.Max() - baseline) / sigma;
            return sn;
        }

        /// <summary>
        /// Builds a background-subtracted spectrum around chromatogram point maxInd and treats scan
        /// indices and chromatogram indices as the same positions. The ten noise scans are placed
        /// away from the three peak scans. maxInd 40 gives peak scans 39..41 and noise scans 9..18;
        /// maxInd 20 gives noise scans 0..9; maxInd 5 gives peak scans 4..6 and noise scans 7..16,
        /// just after the peak.
        /// </summary>
        public static MSDNoiseSpectr ShowSpectrum(IMSData msData, int maxInd,
            double[] chromatogramTime)
        {
            int startNoise;
            if (maxInd >= 31)
            {
                startNoise = maxInd - 31;
            }
            else if (maxInd >= 11)
            {
                startNoise = 0;
            }
            else
            {
                startNoise = maxInd + 2;
            }
            int startMax = Math.Max(maxInd - 1, 0);
            A4MSD.Data.Scans.IScan[] scanArrays = msData.EnumerateAllScans().ToArray();
            double[] avgEtalonMassMax, acgEtalonMassMaxX, avgEtalonMassMin, avgEtalonMinX;
            double startMass, endMass;
            int minM1, maxM1, minM2, maxM2;
            MSDNoiseCopyPaste.GetAvgScans(scanArrays, startMax, startMax + 2, 1, out avgEtalonMassMax, out acgEtalonMassMaxX, out minM1, out maxM1);
            MSDNoiseCopyPaste.GetAvgScans(scanArrays, startNoise, startNoise + 9, 1, out avgEtalonMassMin, out avgEtalonMinX, out minM2, out maxM2);
            // The subtraction axis must cover the masses of both averages, so the two mass ranges
            // are joined.
            startMass = Math.Min(minM1, minM2);
            endMass = Math.Max(maxM1, maxM2);
            double[] spectrArX;//масштаб для спектра
            double[] spectrAr;// {2} Массив с информацией для спектра (AvgEtalon)
            MSDNoiseCopyPaste.SubtractScanFromScan(acgEtalonMassMaxX, avgEtalonMassMax, avgEtalonMinX, avgEtalonMassMin, startMass, endMass, out spectrArX, out spectrAr);
            // The reported peak points are moved back so that EndPoint, which is startMax + 2, is
            // a valid time index. This happens after averaging, so the spectrum itself is still
            // built from the scans before the shift.
            if (startMax + 3 >= chromatogramTime.Length)
            {
                startMax = chromatogramTime.Length - 3;
            }
            MSDNoiseSpectr result = new MSDNoiseSpectr();
            result.Ar = spectrAr;
            result.ArX = spectrArX;
            result.StartPoint = startMax;
            result.EndPoint = startMax + 2;
            result.NoiseStartPoint = startNoise;
            result.NoiseEndPoint = startNoise + 9;
            result.StartTime = chromatogramTime[result.StartPoint];
            result.EndTime = chromatogramTime[result.EndPoint];
            // NoiseEndPoint is not adjusted, so chromatogramTime must have more than startNoise +
            // 9 entries or this lookup throws.
            result.NoiseStartTime = chromatogramTime[result.NoiseStartPoint];
            result.NoiseEndTime = chromatogramTime[result.NoiseEndPoint];
            return result;
        }
        #endregion 原来的JNAUtility
        /// <summary>
        /// Averages every neighbourCount-th scan from scanNum1 to scanNum2 into unit-mass bins. It
        /// returns the largest averaged intensity, 0 when no bin has any intensity, or NaN with avg
        /// and avgX left null when the range holds no scans. neighbourCount must be positive. avg
        /// and avgX are parallel arrays with one entry per bin whose summed intensity is positive,
        /// not one entry per integer mass.
        /// </summary>
        public static double GetAvgScans(A4MSD.Data.Scans.IScan[] scans, int scanNum1, int scanNum2, int neighbourCount, 
            out double[] avg, out double[] avgX, out int minM, out int maxM)
        {
            avg = null;
            avgX = null;
            minM = 1;
            maxM = 2000;
            if (scanNum1 < 0)
                scanNum1 = 0;
            if (scanNum2 >= scans.Length)
                scanNum2 = scans.Length - 1;
            // The mass range starts inverted, at start 2000 and end 1, and each scan widens it.
            // With no scans it stays inverted, so lenM becomes 1 - 2000 + 1 = -1998 and the method
            // returns NaN below.
            float dXstart = 2000;
            float dXend = 1;
            int count = 0;
            for (int i = scanNum1; i <= scanNum2; i += neighbourCount)
            {
                A4MSD.Data.Scans.IScan scan = scans[i];
                count++;
                if (scan.StartMass < dXstart)
                    dXstart = scan.StartMass;
                if (scan.EndMass > dXend)
                    dXend = scan.EndMass;
            }
            int startM = Convert.ToInt32(dXstart);
            minM = startM;
            int endM = Convert.ToInt32(dXend);
            maxM = endM;
            int lenM = endM - startM + 1;
            if (lenM < 0)
                return double.NaN;
            // The grid has one row per averaged scan and one column per integer mass. Each cell
            // collects the indices of that scan's points whose rounded mass falls in its column,
            // so scan points are expected to lie within the scan's StartMass..EndMass.
            MassDistribution[,] massDistribution = new MassDistribution[count, lenM];
            int j = 0;
            for (int i = scanNum1; i <= scanNum2; i += neighbourCount)
            {
                for (int index = startM; index <= endM; index++)
                {
                    massDistribution[j, index - startM] = new MassDistribution() { Mass = index };
                }
                j++;
            }
            j = 0;
            for (int i = scanNum1; i <= scanNum2; i += neighbourCount)
            {
                A4MSD.Data.Scans.IScan scan = scans[i];
                for (int k = 0; k < scan.Count; k++)
                {
                    int index = (int)Math.Round(scan.X(k), MidpointRounding.AwayFromZero) - startM;
                    massDistribution[j, index].NumsForMass.Add(k);
                }
                j++;
            }

            List<double> avgSumX = new List<double>();
            List<double> avgSum = new List<double>();
            for (int k = 0; k < lenM; k++) // счёт идёт по точкам массы
            {
                double dSumm = 0;
                double dSummX = 0;
                for (int i = 0; i < count; i++)
                {
                    A4MSD.Data.Scans.IScan scan = scans[i * neighbourCount + scanNum1];
                    if (massDistribution[i, k].NumsForMass.Count > 0)
                    {
                        // A cell's points are read as the run from its first recorded index to its
                        // last, which relies on scan points being ordered by mass.
                        for (int l = massDistribution[i, k].NumsForMass.First(); l <= massDistribution[i, k].NumsForMass.Last(); l++)
                        {
                            dSumm += scan.Y(l);
                            dSummX += ((scan.Y(l)) * scan.X(l));
                        }
                    }
                }
                if (dSumm > 0)
                {
                    // Intensity is divided by the number of scans, not by the number of scans that
                    // contain this mass: three scans with 30, 0 and 60 at one mass give 30. The
                    // mass stored for the bin is the intensity-weighted centroid.
                    avgSum.Add(dSumm / count);
                    avgSumX.Add(dSummX / dSumm);
                }
            }
            avg = avgSum.ToArray();
            avgX = avgSumX.ToArray();
            if (avgSum.Count > 0)
                return avgSum.Max();
            else
                return 0;
        }

        /// <summary>
        /// Subtracts spectrum chto from spectrum otkuda per integer mass between startMass and
        /// endMass and returns the remaining points in arX and ar. Where chto has no intensity at a
        /// mass, all of otkuda's points at that mass are kept unchanged; elsewhere one point is
        /// emitted only if otkuda's sum exceeds chto's. otkuda masses outside the range are
        /// dropped, and every chto mass must lie inside it.
        /// </summary>
        public static void SubtractScanFromScan(double[] otkudaX, double[] otkuda, double[] chtoX, double[] chto, double startMass, double endMass, out double[] arX, out double[] ar)
        {
            List<double> armix = new List<double>();
            List<double> ariy = new List<double>();

            int spX = (int)Math.Round(startMass, MidpointRounding.AwayFromZero);
            int epX = (int)Math.Round(endMass, MidpointRounding.AwayFromZero);
            int lenX = epX - spX + 1;

            double[] ax = new double[lenX];
            // With these arguments the axis is the integers spX..epX. For example, 50 and 52 give
            // start 49, end 52, delta 3 and a step of 1, which yields 50, 51, 52. Because the
            // values are whole numbers, Array.IndexOf can match rounded masses exactly.
            double[] _aX = GetArXasDSQ(lenX, spX - 1, epX, false, true);

            double vx, sp;
            int index;
            for (int i = 0; i < ax.Length; i++)
            {
                ax[i] = 0;
            }
            List<double> _armix = new List<double>();
            List<List<int>> amixIndexes = new List<List<int>>();
            // Consecutive points with the same rounded mass form one group: _armix holds each
            // group's mass and amixIndexes holds its point indices. Only neighbouring equal masses
            // are merged, so the input is expected to be sorted by mass.
            for (int j = 0; j < otkuda.Length; j++)
            {
                vx = Math.Round(otkudaX[j], MidpointRounding.AwayFromZero);
                if (_armix.Count > 0)
                {
                    if (_armix.Last() == vx) amixIndexes.Last().Add(j);
                    else
                    {
                        _armix.Add(vx);
                        amixIndexes.Add(new List<int>() { j });
                    }
                }
                else
                {
                    _armix.Add(vx);
                    amixIndexes.Add(new List<int>() { j });
                }
            }

            List<double> _ariy = new List<double>();
            List<List<int>> aiyIndexes = new List<List<int>>();
            for (int j = 0; j < chto.Length; j++)
            {
                vx = Math.Round(chtoX[j], MidpointRounding.AwayFromZero);
                if (_ariy.Count > 0)
                {
                    if (_ariy.Last() == vx) aiyIndexes.Last().Add(j);
                    else
                    {
                        _ariy.Add(vx);
                        aiyIndexes.Add(new List<int>() { j });
                    }
                }
                else
                {
                    _ariy.Add(vx);
                    aiyIndexes.Add(new List<int>() { j });
                }

                // chto intensities are summed into ax at their grid mass; a mass outside the grid
                // gives index -1, and the write throws.
                index = Array.IndexOf(_aX, vx);
                ax[index] += chto[j];
            }

            for (int i = 0; i < _armix.Count; i++)
            {
                vx = _armix[i];
                index = Array.IndexOf(_aX, vx);
                if (index != -1)
                {
                    if (ax[index] > 0)
                    {
                        double sy = 0;
                        double sx = 0;
                        for (int t = amixIndexes[i].First(); t <= amixIndexes[i].Last(); t++)
                        {
                            sy += otkuda[t];
                            sx += (otkuda[t] * otkudaX[t]);
                        }
                        // For example, an otkuda sum of 100 against a chto sum of 30 emits 70,
                        // while a chto sum of 120 drops that mass.
                        sp = sy - ax[index];
                        if (sp > 0)
                        {
                            ariy.Add(sp);
                            int iy = _ariy.IndexOf(vx);
                            // The emitted mass is the centroid of the otkuda and chto points
                            // together: sy and sx take in the chto points only after sp has been
                            // computed from the otkuda sum.
                            for (int t = aiyIndexes[iy].First(); t <= aiyIndexes[iy].Last(); t++)
                            {
                                sy += chto[t];
                                sx += (chto[t] * chtoX[t]);
                            }
                            armix.Add(sx / sy);
                        }
                    }
                    else
                    {
                        for (int j = amixIndexes[i].First(); j <= amixIndexes[i].Last(); j++)
                        {
                            ariy.Add(otkuda[j]);
                            armix.Add(otkudaX[j]);
                        }
                    }
                }
            }
            arX = armix.ToArray();
            ar = ariy.ToArray();
        }

        /// <summary>
        /// Returns arLength evenly spaced values between startMass and endMass. With dop, the first
        /// value is startMass itself and the step is delta/(arLength - 1); without dop, the values
        /// start one step after startMass and the step is delta/arLength. When isOdd is true, each
        /// divisor is one larger, and isRange forces isOdd to false. For example, start 0, end 4
        /// and length 5 give 0, 1, 2, 3, 4 with dop, and 0.8 to 4.0 in steps of 0.8 without it.
        /// </summary>
        public static double[] GetArXasDSQ(int arLength, double startMass, double endMass, bool dop, bool isRange)
        {
            if (startMass < -1 || endMass < 0 || startMass >= endMass)
                throw new Exception("Начальная масса должна быть больше конечной");
            double delta = endMass - startMass;
            // (теоретическое) расстояние между массами в спектре зависит от парности/непарности конечной массы
            bool isOdd = isRange ? false : (Convert.ToInt32(Math.Round(delta, MidpointRounding.AwayFromZero)) % 2 == 1);
            double[] result = new double[arLength];
            if (dop)
            {
                double d = delta / (isOdd ? arLength : arLength - 1);
                for (int index = 0; index < result.Length; index++)
                {
                    result[index] = startMass + index * d;
                }
            }
            else
            {
                double d = delta / (isOdd ? arLength + 1 : arLength);
                for (int index = 0; index < result.Length; index++)
                {
                    result[index] = startMass + (index + 1) * d;
                }
            }
            return result;
        }

        #region THINGS FROM JNAUtility!!!
        /// <summary>
        /// Slides a window of pointKolvo points over yArr and returns the bounds of the quietest
        /// one: the lowest standard deviation when byStd is true, otherwise the lowest sum. Windows
        /// scoring zero or less are skipped, and if none qualifies the first window is returned. An
        /// array shorter than the window returns the whole array.
        /// </summary>
        public static void GetNoiseArea(double[] yArr, int pointKolvo, bool byStd, out int startNoiseArea, out int endNoiseArea)
        {
            if (yArr.Length < pointKolvo)
            {
                startNoiseArea = 0;
                endNoiseArea = yArr.Length - 1;
                return;
            }
            int regionKolvo = (yArr.Length - pointKolvo) + 1;
            int indDelta = GetIndexByMaximum(yArr);
            int ind = 0;
            if (byStd)
            {
                double minSigma = double.MaxValue;
                for (int i = 0; i < regionKolvo; i++)
                {
                    double[] region = new double[pointKolvo];
                    Array.Copy(yArr, i, region, 0, pointKolvo);
                    // Sigma is rounded to 10 decimals so that near-equal windows count as ties. A
                    // later window wins a tie only if it still ends before the maximum's index, so
                    // among equally quiet windows before the peak, the one closest to the peak is
                    // chosen.
                    double sigma = Math.Round(GetSigma(region), 10);
                    if (sigma > 0)
                    {
                        if ((sigma < minSigma) || ((sigma == minSigma) && ((i + pointKolvo - 1) < indDelta)))
                        {
                            minSigma = sigma;
                            ind = i;
                        }
                    }
                }
            }
            else
            {
                double minSigma = double.MaxValue;
                double sigma = 0;
                for (int i = 0; i < pointKolvo; i++)
                {
                    sigma += yArr[i];
                }
                // The first window is checked here because the sliding loop below starts at 1.
                if ((sigma > 0) && (sigma < minSigma))
                {
                    minSigma = sigma;
                    ind = 0;
                }
                for (int i = 1; i < regionKolvo; i++)
                {
                    // The running sum drops the point leaving the window and adds the one entering
                    // it. For example, [5,1,1,9,1,1] with window 2 gives sums 6, 2, 10, 10, 2 and
                    // a maximum at index 3. Window 1..2 wins, and the later sum of 2 at 4..5 does
                    // not replace it because that window ends after index 3.
                    sigma = sigma - yArr[i - 1] + yArr[i + pointKolvo - 1];
                    if (sigma > 0)
                    {
                        if ((sigma < minSigma) || ((sigma == minSigma) && ((i + pointKolvo - 1) < indDelta)))
                        {
                            minSigma = sigma;
                            ind = i;
                        }
                    }
                }
            }
            startNoiseArea = ind;
            endNoiseArea = ind + pointKolvo - 1;
        }

        /// <summary>
        /// Returns the index of the first largest value, or -1 for an empty array; later equal
        /// values do not replace it.
        /// </summary>
        public static int GetIndexByMaximum(double[] arr)
        {
            double _value = double.MinValue;
            int index = -1;
            for (int i = 0; i < arr.Length; i++)
            {
                double value = arr[i];
                if (index < 0)
                {
                    index = i;
                    _value = value;
                }
                else if (value > _value)
                {
                    index = i;
                    _value = value;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the Accumulator's Sigma, but replaces an exact zero, the only value smaller in
        /// magnitude than double.Epsilon, with 1.71. A perfectly flat window is therefore not
        /// skipped by the sigma &gt; 0 test in GetNoiseArea; it competes with that value instead.
        /// </summary>
        public static double GetSigma(double[] ar)
        {
            Accumulator accumulator = new Accumulator(ar);
            double result = accumulator.Sigma;
            if (Math.Abs(result) < double.Epsilon)
            {
                result = 1.71;
            }
            return result;
        }
        #endregion
    }
}
