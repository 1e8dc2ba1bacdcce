/*
 * Corrects the mass scale of the tune. MassTune switches on the calibration gas, then scans a
 * 10-unit window around each of two reference masses, at the tune's slow and at its fast scan
 * rate. ScanMass averages ten repeats of each scan and stores the strongest split peak and its
 * mass in one of four MassScanBuilded holders. Run reads these to get the four mass errors. While
 * any error exceeds MassDelta, Run rewrites the mass slope and both intercepts of the tune and
 * scans again, up to MaxIterations times.
 */
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Msd.AutoTune.Tunes
{
    public class MassTune : QueueItem
    {
        #region QueueItem
        public override string Name
        {
            get { return Resources.MassTune; }
        }
        #endregion

        #region Settings
        private MassSettings _settings;
        public MassSettings Settings
        {
            get { return _settings; }
            // Null becomes a fresh MassSettings; the constructor passes null, so Settings is never
            // null when Run reads it.
            set { SetProperty(ref _settings, value ?? new MassSettings()); }
        }
        #endregion

        #region Result
        private Tune _result;
        public Tune Result
        {
            get { return _result; }
            private set { SetProperty(ref _result, value); }
        }
        #endregion

        private readonly MassScanBuilded _slowMass1 = new MassScanBuilded();
        public MassScanBuilded SlowMass1
        {
            get { return _slowMass1; }
        }

        private readonly MassScanBuilded _slowMass2 = new MassScanBuilded();
        public MassScanBuilded SlowMass2
        {
            get { return _slowMass2; }
        }

        private readonly MassScanBuilded _fastMass1 = new MassScanBuilded();
        public MassScanBuilded FastMass1
        {
            get { return _fastMass1; }
        }

        private readonly MassScanBuilded _fastMass2 = new MassScanBuilded();
        public MassScanBuilded FastMass2
        {
            get { return _fastMass2; }
        }

        /// <summary>
        /// Builds a new array of the four holders on each call, in the order Run scans them.
        /// </summary>
        public IEnumerable<MassScanBuilded> Masses
        {
            get { return new[] { SlowMass1, SlowMass2, FastMass1, FastMass2 }; }
        }

        public MassTune() { Settings = null; }

        private static Method CreateMethod(double mass, double scanRate)
        {
            // Window of 10 mass units centred on the mass, with duration 10 / scanRate. For mass
            // 69 at rate 150 that is 64 to 74 over about 0.067.
            var method = Method.Create(new MethodScan { MinMass = mass - 5, MaxMass = mass + 5, Duration = 10 / scanRate });
            Log.Instance.Info("METHOD:" + Environment.NewLine + method);
            return method;
        }

        private static bool ScanMass(QueueState state, Method method, MassScanBuilded result, Action checkCancellation)
        {
            // Drops the previous iteration's data before the new scan starts.
            result.Clear();
            checkCancellation();

            var sumScanValues = new List<double>();
            var sumCount = 0;

            if (
                !state.Msd.SendMethodAndScan(method, state.Tune, state.Noise,
                                             writableMethod =>
                                             {
                                                 foreach (var methodSegment in writableMethod.Segments)
                                                 {
                                                     // Ten repeats per segment match the 10 checked in
                                                     // the scan callback below; the two numbers must
                                                     // change together.
                                                     methodSegment.NumRepeats = 10;
                                                 }
                                             },
                                             scanBuilded =>
                                             {
                                                 // Every arriving scan is added into sumScanValues.
                                                 // Only the tenth turns the sums into the average,
                                                 // dividing by sumCount and replacing that scan's
                                                 // values with it.
                                                 sumScanValues.SumEach(scanBuilded.Values);
                                                 if (++sumCount < 10)
                                                     return;

                                                 scanBuilded.Values.Clear();
                                                 scanBuilded.Values.AddRange(sumScanValues.DivideEach(sumCount));

                                                 result.BeginInit();

                                                 result.ScanBuilded = scanBuilded;
                                                 // Of the pieces Split returns, keeps the one whose
                                                 // first centroid has the highest value. If Split
                                                 // returns nothing, the whole averaged scan is used.
                                                 result.ScanSplitted = scanBuilded.Split().OrderByDescending(scan => scan.Centroids.FirstOrDefault().Value).FirstOrDefault() ?? scanBuilded;

                                                 result.Mass = result.ScanSplitted.CalcPeakInfo().Mass;

                                                 result.EndInit();
                                             }))
                return false;

            return true;
        }

        /// <summary>
        /// Scans Mass1 and Mass2 slowly and fast (with calibration gas) and moves the mass scale so
        /// that the found masses land on them: the slow pair gives the slope and the slow intercept,
        /// the fast pair the fast intercept. Repeats until all four are within MassDelta, at most
        /// MaxIterations times; Result is the tune.
        /// </summary>
        protected override bool Run(QueueState state, Action checkCancellation)
        {
            // Reset first, so a run that fails or does not converge leaves Result null.
            Result = null;
            var tune = state.Tune;
            // The calibration gas is set once before the loop, with the flow chosen by IsHighFlow.
            state.SetCalibrationGas(checkCancellation, Settings.IsHighFlow);
            for (var iteration = 0; iteration < Settings.MaxIterations; iteration++)
            {
                if (!ScanMass(state, CreateMethod(Settings.Mass1, tune.SlowScanRate), SlowMass1, checkCancellation) ||
                    !ScanMass(state, CreateMethod(Settings.Mass2, tune.SlowScanRate), SlowMass2, checkCancellation) ||
                    !ScanMass(state, CreateMethod(Settings.Mass1, tune.FastScanRate), FastMass1, checkCancellation) ||
                    !ScanMass(state, CreateMethod(Settings.Mass2, tune.FastScanRate), FastMass2, checkCancellation))
                    return false;
                var errors = new[] { SlowMass1.Mass - Settings.Mass1, SlowMass2.Mass - Settings.Mass2, FastMass1.Mass - Settings.Mass1, FastMass2.Mass - Settings.Mass2 };
                // A NaN or infinite mass from any of the four scans ends the run at once, before
                // the slope or intercepts are touched.
                if (errors.Any(error => !error.IsFinite()))
                    return false;
                if (errors.All(error => Math.Abs(error) <= Settings.MassDelta))
                {
                    Result = tune;
                    return true;
                }
                // RF = a (m - 1) + b: the RF that gave the found mass is the one the wanted mass needs.
                var a = tune.MassSlope * ushort.MaxValue / (tune.MaxMass - 1);
                // a turns MassSlope into RF per mass unit, and is computed before MassSlope is
                // rewritten below. Example: a = 100, Mass1 69 and Mass2 502, slow peaks found at
                // 70 and 503. Then newA = 100 × 433 / 433 = 100, and SlowMassIntercept grows by
                // 100 × 69 − 100 × 68 = 100.
                var newA = a * (SlowMass2.Mass - SlowMass1.Mass) / (Settings.Mass2 - Settings.Mass1);
                tune.SlowMassIntercept = tune.SlowMassIntercept + a * (SlowMass1.Mass - 1) - newA * (Settings.Mass1 - 1);
                // The fast intercept reuses newA from the slow pair and is fitted only at Mass1.
                tune.FastMassIntercept = tune.FastMassIntercept + a * (FastMass1.Mass - 1) - newA * (Settings.Mass1 - 1);
                // Converts newA back into the stored slope unit, the inverse of how a was formed.
                tune.MassSlope = newA * (tune.MaxMass - 1) / ushort.MaxValue;
            }
            // Running out of iterations with an error still above MassDelta is a failure; Result
            // stays null while the tune keeps its last corrections.
            return false;
        }
    }
}
