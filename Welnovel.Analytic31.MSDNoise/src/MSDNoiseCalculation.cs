/*
 * Computes the signal-to-noise of one ion near a given retention time from MSD scans. ISQCalc
 * first sums each scan over Mass ± 0.5 to find the peak maximum within ±1 of the requested time.
 * It takes the measured mass near the nominal mass from the peak's scan, then slides windows of
 * IonogramWidth across it in 0.01 steps, rebuilding a channel for each and keeping the one with
 * the highest signal-to-noise. The winning channel's noise area, baseline, standard deviation and
 * the peak spectrum go into an ISQResult, whose Error reports failures and aborts instead of
 * exceptions. ToChannel and ToSpectrResult turn that result into display models.
 */
namespace Welnovel.Analytic31.MSDNoise
{
    using System;
    using System.Linq;
    using A4MSD.Data;
    using A4MSD.Data.Scans;
    using A4MSD.Model.Utils;
    using Chromatogram.Model;
    using CommonClasses;
    using DataProcess;
    using A4MSD.SearchResult.Common;
    using MSDNoise.Properties;

    /// <summary>
    /// Расчёт МСД-шума и МСД-сигнала
    /// </summary>
    public static class MSDNoiseCalculation
    {
        #region Методы

        /// <summary>
        /// True when any scan definition of any segment in the device method covers the mass, with
        /// both bounds inclusive.
        /// </summary>
        private static bool ContainsMass(IMSData data, double mass)
        {
            return data.Settings.ToDeviceMethod().Segments.SelectMany(segment => segment.Scans).Any(deviceScan => deviceScan.MinMass <= mass && mass <= deviceScan.MaxMass);
        }
        
        #endregion

        /// <summary>
        /// Uses a fresh CalculationObject and a state callback that discards every message.
        /// </summary>
        public static ISQResult ISQCalc(IMSData msdData, MSDNoiseSettings settings)
        {
            return ISQCalc(msdData, settings, new CalculationObject(null), a => { });
        }

        /// <summary>
        /// The abort flag is polled between stages, so a cancel returns early with the abort
        /// message in Error.
        /// </summary>
        public static ISQResult ISQCalc(IMSData msdData, MSDNoiseSettings settings, CalculationObject calcObj, Action<string> setState)
        {
            var result = new ISQResult
                {
                    Provider = msdData.Provider,
                    IsCentroid = msdData.DeviceMethod.IsCentroid
                };
            try
            {
                var analyseType = settings.AnalyseType;
                var smoothing = settings.Smoothing;
                var ionogramWidth = settings.IonogramWidth;
                var countNoisePoints = settings.CountNoisePoints;

                // A read-only analyse type ignores the user's settings and uses fixed values: no
                // smoothing, width 0.1 and 100 noise points.
                if (analyseType.IsReadOnly)
                {
                    smoothing = SignalSmooting.None;
                    ionogramWidth = 0.1;
                    countNoisePoints = 100;
                }
                
                setState(Resources.MSDNoiseCalculation_ISQCalc__1__Анализ_МСД_данных);

                if (!ContainsMass(msdData, analyseType.Mass))
                {
                    result.Error = string.Format(Resources.MSDNoiseCalculation_ISQCalc_МСД_данные___0___не_содержат_массу___1__, msdData.Provider, analyseType.Mass);
                    return result;
                }

                if (calcObj.NeedAbort)
                {
                    result.Error = Resources.MSDNoiseCalculation_ISQCalc_Расчёт_прерван;
                    return result;
                }

                setState(string.Format(Resources.MSDNoiseCalculation_ISQCalc__2__Построение_канала_массы___0__, analyseType.Mass));
                // The builder returns null when cancelled, so the abort check below has to come
                // before arrayResult is touched.
                var arrayResult = GetArrayFromScans(msdData, analyseType.Mass - 0.5, analyseType.Mass + 0.5, () => calcObj.NeedAbort);

                if (calcObj.NeedAbort)
                {
                    result.Error = Resources.MSDNoiseCalculation_ISQCalc_Расчёт_прерван;
                    return result;
                }

                // HaveData is set only when some scan sums above zero in the range, so an all-zero
                // channel is rejected here.
                if (!arrayResult.HaveData)
                {
                    result.Error = string.Format(Resources.MSDNoiseCalculation_ISQCalc_Невозможно_построить_канал_по_заданной_массе___0__, analyseType.Mass);
                    return result;
                }

                #region Find max

                // The peak search window is the requested time ±1, clamped to the channel's
                // extent. For time 5.0 on a channel spanning 0.5 to 5.6 it becomes 4.0 to 5.6.
                var time = analyseType.Time;
                var startTime = time - 1;

                if (startTime < arrayResult.Times[0])
                {
                    startTime = arrayResult.StartTime;
                }

                var endTime = time + 1;

                if (endTime > arrayResult.EndTime)
                {
                    endTime = arrayResult.EndTime;
                }

                var startIndex = arrayResult.FindTimeIndex(startTime);
                // The end search starts at startIndex, so the end index is never before the start.
                var endIndex = arrayResult.FindTimeIndex(endTime, startIndex);

                if (calcObj.NeedAbort)
                {
                    result.Error = Resources.MSDNoiseCalculation_ISQCalc_Расчёт_прерван;
                    return result;
                }

                var max = double.MinValue;
                var maxindex = -1;

                // Strict greater-than keeps the first of several equal maxima.
                for (var i = startIndex; i <= endIndex; i++)
                {
                    var real = arrayResult.Responces[i];

                    if (maxindex < 0 || real > max)
                    {
                        maxindex = i;
                        max = real;
                    }
                }

                if (calcObj.NeedAbort)
                {
                    result.Error = Resources.MSDNoiseCalculation_ISQCalc_Расчёт_прерван;
                    return result;
                }

                if (maxindex < 0)
                {
                    result.Error = string.Format(Resources.MSDNoiseCalculation_ISQCalc_Неудалось_найти_пик_на_интервале___0_____1__, startTime, endTime);
                    return result;
                }

                result.PeakHeight = max;
                var maxTime = arrayResult.Times[maxindex];
                result.PeakTime = maxTime;

                #region Normalize peak mass

                // The peak's channel index is used directly as the scan index, because the channel
                // holds one entry per enumerated scan in order.
                var maxScan = msdData.GetScanByIndex(maxindex);

                // The wider window for the cut channels begins 1.5 before the peak time, clamped
                // to the channel start, and its end is derived from startTime.
                var startI = Math.Max(arrayResult.StartTime, maxTime - 1.5);
                var endI = startTime + 3;
                var startIndexI = arrayResult.FindTimeIndex(startI);
                var endIndexI = arrayResult.FindTimeIndex(endI, startIndexI);

                if(calcObj.NeedAbort)
                {
                    result.Error = Resources.MSDNoiseCalculation_ISQCalc_Расчёт_прерван;
                    return result;
                }

                double normalMass = -1;

                // The last point of the peak scan whose mass lies in [Mass-0.5, Mass+0.5) becomes
                // the real mass. The value stays -1 when no point falls in that range.
                for (var i = 0; i < maxScan.Count; i++)
                {
                    var massI = maxScan.ArX[i];

                    if (analyseType.Mass - 0.5 > massI || massI >= analyseType.Mass + 0.5)
                    {
                        continue;
                    }

                    normalMass = massI;
                }

                if(calcObj.NeedAbort)
                {
                    result.Error = Resources.MSDNoiseCalculation_ISQCalc_Расчёт_прерван;
                    return result;
                }

                if (normalMass < 0)
                {
                    result.Error = string.Format(Resources.MSDNoiseCalculation_ISQCalc_Неудалось_найти_инетресующую_нас_массу_в_спектре_скана___0__, analyseType.Mass);
                    return result;
                }

                result.RealMass = normalMass;

                #endregion

                // Rounds to three decimals, then up to hundredths. For example, 57.0712 becomes
                // 57.071 and then 57.08, and with width 0.1 the first window starts at 56.98.
                var sMass = Math.Round(normalMass, 3, MidpointRounding.AwayFromZero);
                sMass = Math.Ceiling(sMass * 100) / 100;

                var sMaxMass = Math.Round(sMass - ionogramWidth, 2, MidpointRounding.AwayFromZero);
                
                var maximum = double.MinValue;
                var bMassFrom = -1.0;
                // mArRealCut holds the times of the cut window. mArMaxCut is replaced by the best
                // channel's cut whenever a higher signal-to-noise is found.
                var mArMaxCut = new double[endIndexI - startIndexI + 1];
                var mArRealCut = new double[mArMaxCut.Length];

                Array.Copy(arrayResult.Times, startIndexI, mArRealCut, 0, mArMaxCut.Length);

                // One channel is built per 0.01 step of the width.
                var maxMassIteration = ionogramWidth / 0.01;

                // A width of exactly 1 skips the sliding search. It uses one window centred on the
                // nominal mass, Mass-0.5 to Mass+0.5, and also reports the nominal mass as
                // RealMass.
                if (Math.Abs(ionogramWidth - 1) < double.Epsilon)
                {
                    maxMassIteration = 1;
                    result.RealMass = sMass = analyseType.Mass;
                    sMaxMass = analyseType.Mass - ionogramWidth / 2.0;
                }

                setState(string.Format(Resources.MSDNoiseCalculation_ISQCalc_Построение___0___каналов_массы___1__, maxMassIteration, sMass));

                for (var j = 0; j < maxMassIteration; j++)
                {
                    // Each window is [sMaxMass, sMaxMass + width] rounded to hundredths. With
                    // 56.98 and width 0.1 the first window is 56.98 to 57.08, and each next one
                    // starts 0.01 higher.
                    var sMaxMassTo = Math.Round(sMaxMass + ionogramWidth, 2, MidpointRounding.AwayFromZero);

                    var arI = GetArrayFromScans(msdData, sMaxMass, sMaxMassTo, () => calcObj.NeedAbort);

                    // Checked before arI is used, because a cancelled build returns null; breaking
                    // still ends with the abort message set at the end.
                    if (calcObj.NeedAbort)
                    {
                        break;
                    }

                    var skipChannel = false;

                    // For widths above 0.5, a window whose maximum inside the peak search range
                    // exceeds the peak of the ±0.5 channel is left out of the comparison.
                    if (ionogramWidth > 0.5 && Max(arI, startIndex, endIndex) > max)
                    {
                        skipChannel = true;
                    }

                    if (!skipChannel)
                    {
                        var mArCut = MSDNoiseCopyPaste.CutAndFilter(arI.Responces, startIndexI, endIndexI, smoothing);

                        var sn = MSDNoiseCopyPaste.CalcSignalNoiseWithoutUI(mArCut, countNoisePoints, settings.IsSTD);

                        // Infinite ratios never win, so maximum stays at MinValue when every
                        // window is skipped or infinite, and the error branch follows.
                        if (!double.IsInfinity(sn) && sn > maximum)
                        {
                            maximum = sn;
                            bMassFrom = sMaxMass;
                            mArMaxCut = mArCut;
                        }
                    }

                    sMaxMass = Math.Round(sMaxMass + 0.01, 2, MidpointRounding.AwayFromZero);
                }

                setState(Resources.MSDNoiseCalculation_ISQCalc__4__Завершение);

                if (maximum > double.MinValue)
                {
                    result.SignalNoise = maximum;

                    int startNoisePoint, endNoisePoint;

                    // The noise area is recomputed on the winning cut with the same point count,
                    // so its indices also address the matching times in mArRealCut.
                    MSDNoiseCopyPaste.GetNoiseArea(mArMaxCut, countNoisePoints, settings.IsSTD, out startNoisePoint, out endNoisePoint);

                    var calculator = new SignalNoiseCalculator();
                    calculator.Init();
                    double sko, baseLine;
                    calculator.GetSignalNoise(mArMaxCut, startNoisePoint, endNoisePoint, out sko, out baseLine);

                    // Example: 100 noise points on a cut of 500 samples give indices 399 to 499,
                    // so ScanCount is 101.
                    var nCount = endNoisePoint - startNoisePoint + 1; // Число точек шума

                    result.ScanCount = nCount;
                    result.MaxAr = mArMaxCut;
                    result.Times = mArRealCut;
                    result.StartNoiseTime = mArRealCut[startNoisePoint];
                    result.EndNoiseTime = mArRealCut[endNoisePoint];
                    result.BaseLine = baseLine;
                    result.SKO = sko;
                    result.StartMass = bMassFrom;
                    result.EndMass = bMassFrom + ionogramWidth;
                    result.Spectr = MSDNoiseCopyPaste.ShowSpectrum(msdData, maxindex, arrayResult.Times);
                }
                else
                {
                    result.Error = Resources.MSDNoiseCalculation_ISQCalc_Невозможно_найти_максимум;
                }

                #endregion
            }
            catch (SignalNoiseCalculatorException ex)
            {
                // Calculator errors keep only their message. Other exceptions are logged and
                // stored in full.
                result.Error = ex.Message;
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
                result.Error = ex.ToString();
            }

            // Applied last, so an abort overrides any result or error computed before it.
            if (calcObj.NeedAbort)
            {
                result.Error = Resources.MSDNoiseCalculation_ISQCalc_Расчёт_прерван;
            }

            return result;
        }
        
        /// <summary>
        /// Copies every spectrum point and passes each intensity to SetMax. The noise info reuses
        /// the spectrum's own start and end times and takes only its scan numbers from the noise
        /// points.
        /// </summary>
        public static CommonClasses.SpectrResult ToSpectrResult(this MSDNoiseSpectr resSpectr, bool isCentroid)
        {
            var result = new CommonClasses.SpectrResult(isCentroid, 2);

            var count = resSpectr.Count;
            var ar = resSpectr.Ar;
            var arX = resSpectr.ArX;

            var signalInfo = result.Info.Signal;
            signalInfo.StartScanNumber = resSpectr.StartPoint;
            signalInfo.EndScanNumber = resSpectr.EndPoint;
            signalInfo.TimeStart = resSpectr.StartTime;
            signalInfo.TimeEnd = resSpectr.EndTime;

            var noiseInfo = new SpectrInfo
                {
                    StartScanNumber = resSpectr.NoiseStartPoint,
                    EndScanNumber = resSpectr.NoiseEndPoint,
                    TimeStart = resSpectr.StartTime,
                    TimeEnd = resSpectr.EndTime
                };

            result.Info.Noise.Add(noiseInfo);

            for (var i = 0; i < count; i++)
            {
                result.Points.Add(new SpectrPoint(arX[i], ar[i]));
                result.SetMax(ar[i]);
            }

            return result;
        }

        /// <summary>
        /// Выполняет построение канала на основании заданного результата
        /// </summary>
        /// <param name="res">Результат анализа МСД</param>
        /// <returns>Результат построения канала масс</returns>
        public static Channel ToChannel(ISQResult res)
        {
            // Example: 301 samples from 2.0 to 7.0 give a frequency of 300 / (5 × 60) = 1.0.
            return new Channel
            {
                Name = string.Format(Resources.MSDNoiseCalculation_ToChannel_Диапазон_иона__0_F2_____1_F2_, res.StartMass, res.EndMass),
                Samples =
                {
                    Data = res.MaxAr,
                    StartTime = res.StartTime,
                    Frequency = (res.Count - 1) / ((res.EndTime - res.StartTime) * 60.0)
                }
            };
        }

        #region Support methods

        /// <summary>
        /// Sums the intensities of each scan whose mass lies within [startMass, endMass],
        /// inclusive. The break on the first mass above endMass assumes masses rise within a scan.
        /// Times are BeginTime divided by 60, and the method returns null as soon as cancel reports
        /// true.
        /// </summary>
        private static ArrayResult GetArrayFromScans(IMSData msData, double startMass, double endMass, Func<bool> cancel)
        {
            var i = 0;
            // Sized from TotalRealCount, with one entry written per enumerated scan in order.
            var result = new ArrayResult((int) msData.TotalRealCount);
            
            foreach (var scan in msData.EnumerateAllScans())
            {
                if (cancel())
                {
                    return null;
                }
                
                double sum = 0;

                for (var j = 0; j < scan.Count; j++)
                {
                    var mass = scan.X(j);
                    if (mass < startMass)
                    {
                        continue;
                    }

                    if (mass > endMass)
                    {
                        break;
                    }
                    sum += scan.ArY[j];
                }

                if (sum > 0)
                {
                    result.HaveData = true;
                }

                result.Responces[i] = sum;
                result.Times[i] = scan.BeginTime / 60.0f;
                i++;
            }

            return result;
        }

        /// <summary>
        /// The range is inclusive, and the result is double.MinValue when endIndex is below
        /// startIndex.
        /// </summary>
        private static double Max(ArrayResult arrayResult, int startIndex, int endIndex)
        {
            var result = double.MinValue;

            for (var i = startIndex; i <= endIndex; i++)
            {
                var r = arrayResult.Responces[i];
                if (r > result)
                {
                    result = r;
                }
            }

            return result;
        }
        
        #endregion
    }
}
