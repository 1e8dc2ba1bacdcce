/*
 * Converts profile mass spectra into centroid spectra by merging each run of consecutive points
 * that round to the same integer mass into one intensity-weighted point. Extension methods apply
 * this to single scans, to scan sequences (lazily) and to search-result spectra. MSDataCentroid
 * wraps an IMSData source so every scan it hands out is centroided on request, while the other
 * properties pass straight through. GetCentroidMSData decides whether that wrapper is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.MSD
{
    public static class MSDDataExtension
    {
        /// <summary>
        /// Sums are reset whenever the rounded mass changes, so only adjacent points merge;
        /// unsorted input can give several centroids for one mass. Each centroid's X is
        /// sum(x*y)/sum(y) and its Y is the mean intensity. For example, (99.6, 2) and (100.4, 6)
        /// both round to 100, giving X = (199.2 + 602.4) / 8 = 100.1 and Y = 8 / 2 = 4.
        /// </summary>
        private static CentroidData ToCentroidData(Func<int,double> xData,Func<int,double> yData, int countData)
        {
            var ArX = new List<double>(2);
            var ArY = new List<double>(2);
            // The sentinel makes the first point always start a group; the resulting first
            // NextMass call flushes empty sums and adds nothing.
            int LastMass = int.MinValue;
            double sumX = 0;
            double sumY = 0;
            int sumCount = 0;
            Action NextMass = () =>
            {
                // Groups whose total intensity is zero or negative are dropped, which also avoids
                // dividing by zero.
                if (sumY > 0d)
                {
                    ArX.Add(sumX / sumY);
                    ArY.Add(sumY/ sumCount);
                }
                sumY = sumX = sumCount = 0;
            };

            for (int i = 0; i < countData; i++)
            {
                // AwayFromZero sends 100.5 to 101, not to the even 100.
                int nMass = (int)Math.Round(xData(i), MidpointRounding.AwayFromZero);
                if (nMass != LastMass)
                {
                    NextMass();
                    LastMass = nMass;
                }
                sumX += xData(i) * yData(i);
                sumY += yData(i);
                sumCount++;
            }
            // Flushes the final group, which the loop never closes.
            NextMass();
            return new CentroidData{ Count = ArX.Count, ArX = ArX.ToArray(), ArY = ArY.ToArray() };
        }

        public static IScan ToCentroid(this IScan scan)
        {
            var spectrum = new CentroidScan();
            spectrum.BeginTime = scan.BeginTime;
            spectrum.NumScanInGroup = scan.NumScanInGroup;
            spectrum.NumSegment = scan.NumSegment;
            spectrum.NumScanInClassicMode = scan.NumScanInClassicMode;
            spectrum.Number = scan.Number;

            // The source scan is read through its X and Y accessors, so any scan type can be
            // centroided.
            var csd =ToCentroidData(i => scan.X(i),i=>scan.Y(i), scan.Count);
            spectrum.ArX = csd.ArX.Select(a => (float) a).ToArray();
            spectrum.ArY = csd.ArY.Select(a => (float) a).ToArray();
            spectrum.Count = Math.Min(spectrum.ArX.Length, spectrum.ArY.Length);
            spectrum.CalcStartEndMass();
            return spectrum;
        }

        public static IEnumerable<IScan> ToCentroid(this IEnumerable<IScan> scans)
        {
            foreach (var scan in scans)
            {
                yield return scan.ToCentroid();
            }
        }

        public static SpectrResult ToCentroid(this SpectrResult spectrResult)
        {
            // The result starts as a copy of the input, and only its points are replaced.
            var res = new SpectrResult(spectrResult);
            CentroidData csd = ToCentroidData(i => spectrResult.Points[i].X, i => spectrResult.Points[i].Y,
                                              spectrResult.Points.Count);
            res.Points = Enumerable.Range(0, csd.Count).Select(
                i =>
                {
                    // SetMax runs inside the projection, and ToList forces it once per centroid
                    // before res is returned.
                    res.SetMax(csd.ArY[i]);
                    return new Welnovel.A4MSD.SearchResult.Common.SpectrPoint(csd.ArX[i], csd.ArY[i]);
                }).ToList();
            return res;

        }

        public static IMSData GetCentroidMSData(IMSData data)
        {
            // Already-centroid data is returned as is, so it is never centroided a second time.
            if (data.DeviceMethod.IsCentroid)
                return data;
            else
            {
                return new MSDataCentroid(data);
            }
        }
    }

    public class MSDataCentroid : IMSData
    {
        private IMSData _original;

        internal MSDataCentroid(IMSData original)
        {
            _original = original;
            // Because the wrapper reports IsCentroid as true, passing it to GetCentroidMSData
            // again returns it rather than wrapping it twice.
            DeviceMethod = original.DeviceMethod.DeepClone();
            DeviceMethod.IsCentroid = true;
        }

        public bool OldVersion { get { return _original.OldVersion; } }

        public uint TotalRealCount { get { return _original.TotalRealCount; } }

        public string Provider { get { return _original.Provider; } }

        public IScan GetScanByTime(float time)
        {
            return _original.GetScanByTime(time).ToCentroid();
        }

        public IScan GetScanByIndex(int index)
        {
            return _original.GetScanByIndex(index).ToCentroid();
        }

        public IScan GetScanByTime(float time, IList<uint> scanIds)
        {
            return _original.GetScanByTime(time, scanIds).ToCentroid();
        }

        public MidScan GetMidScan(float startTime, float endTime)
        {
            // Nothing is cached, so each call centroids every scan in the range again.
            return MSDataBase.GetMidCentroidScan(EnumerateScansByTime(startTime, endTime));
        }

        public IEnumerable<IScan> EnumerateAllScans()
        {
            // Deferred: scans are centroided one by one as the sequence is enumerated, and again
            // on every enumeration.
            return _original.EnumerateAllScans().ToCentroid();
        }

        public IEnumerable<IScan> EnumerateScansByTime(float startTime, float endTime)
        {
            return _original.EnumerateScansByTime(startTime, endTime).ToCentroid();
        }

        public A4MSDSettings Settings { get { return _original.Settings; } }

        public DeviceMethod DeviceMethod
        {get; private set;
        }

        public DeviceScan[] DeviceScans { get { return _original.DeviceScans; } }
    }
   
    internal class CentroidData
    {
        public double[] ArX { get; set; }
        public double[] ArY { get; set; }
        public int Count { get; set; }
    }
}
