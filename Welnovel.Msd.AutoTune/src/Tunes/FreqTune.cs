/*
 * Finds an RF generator frequency by sweeping the generator and reading back its response at each
 * frequency step. Run clears both iterations and chooses a path from the static electronics flag.
 * The old path sweeps coarsely at full amplitude, then sweeps the low region finely five times per
 * amplitude and averages the frequency of the minimum. The new path lowers the amplitude until the
 * response is in range and takes the centre of the span above half the peak. Each sweep goes
 * through QueryFreqIteration, which checks the generator, refills one iteration's values and may
 * pause on overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;

namespace Welnovel.Msd.AutoTune.Tunes
{
    public class FreqTune : QueueItem
    {
        /// <summary>
        /// Iteration1 holds the coarse sweep, or the only sweep on the new path; Iteration2 holds
        /// the fine sweep of the old path.
        /// </summary>
        private readonly FreqIteration _iteration1 = new FreqIteration();
        private readonly FreqIteration _iteration2 = new FreqIteration();
        private FreqSettings _settings;
        private double? _result;

        public FreqTune()
        {
            // Null installs a default FreqSettings through the setter.
            Settings = null;
        }

        #region QueueItem Members

        public override string Name => Resources.FreqTune;

        #endregion

        public FreqSettings Settings
        {
            get => _settings;
            set => SetProperty(ref _settings, value ?? new FreqSettings());
        }

        public double? Result
        {
            get => _result;
            private set => SetProperty(ref _result, value);
        }

        public FreqIteration Iteration1 => _iteration1;

        public FreqIteration Iteration2 => _iteration2;

        private static void CheckGenerator(Communication.Msd msd)
        {
            // When the generator alarm is set, it is cleared and SetDigital is called with
            // RfPwrEn. Otherwise the same call is made only if the diagnostic shows RfPwrEn
            // missing from the digital lines; a null diagnostic skips it.
            if (msd.Alarms.HasFlag(AlarmsState.RfGenAlarm))
            {
                msd.ClearAlarms(AlarmsState.RfGenAlarm);
                msd.Connection.SetDigital(DigitalState.RfPwrEn, DigitalState.None);
            }
            else
            {
                var diagnostic = msd.Diagnostic;
                if (diagnostic != null && !diagnostic.DigitalInOuts.HasFlag(DigitalState.RfPwrEn))
                    msd.Connection.SetDigital(DigitalState.RfPwrEn, DigitalState.None);
            }
        }

        private static void CheckValues(IEnumerable<FreqItem> values)
        {
            // Counts overloaded readings against normal ones and, when overloads outnumber the
            // rest, sleeps 2 ms per surplus reading; for example, 30 overloaded out of 40 sleeps
            // (30 − 10) × 2 = 40 ms.
            var counter = new BoolCounter(true);
            foreach (var item in values) counter.Increment(item.IsOverload);
            if (counter.TrueCount <= counter.FalseCount)
                return;
            Thread.Sleep((counter.TrueCount - counter.FalseCount) * 2);
        }

        private static IEnumerable<FreqItem> TransformValues_ElectronicsNew(IList<FreqItem> values)
        {
            // Each group of three readings yields one item: the mean of the first two, overloaded
            // if either of them is. Readings 0 to 8 give items from the pairs (0,1), (3,4) and
            // (6,7); the bound Count − 1 keeps i + 1 in range.
            for (int i = 0; i < values.Count - 1; i += 3)
            {
                var item1 = values[i];
                var item2 = values[i + 1];
                yield return new FreqItem(IntConverter.ToInt16((item1.Value + item2.Value) * 0.5),
                    item1.IsOverload || item2.IsOverload);
            }
        }

        private static bool QueryFreqIteration(Action checkCancellation, Communication.Msd msd, ushort amplitude, FreqIteration iteration)
        {
            checkCancellation();
            CheckGenerator(msd);
            var settings = iteration.Settings;
            // Frequencies are sent multiplied by 1000, and the step count is the span over the
            // step, truncated: Min 100, Max 110 and Step 0.5 send 100000, 500 and 20.
            var values = msd.Connection.QueryFreq((uint) (settings.MinFrequency*1000),
                (ushort) (settings.StepFrequency*1000),
                (ushort) ((settings.MaxFrequency - settings.MinFrequency)/settings.StepFrequency), amplitude);
            // A null reply fails the sweep and leaves the previous values in place.
            if (values == null) return false;
            iteration.Values.Clear();
            iteration.Values.AddRange(Communication.Msd.IsElectronicsOld ? values : TransformValues_ElectronicsNew(values));
            CheckValues(iteration.Values);
            return true;
        }

        private bool Run_ElectronicsOld(Communication.Msd msd, Action checkCancellation)
        {
            Iteration1.Settings = Settings;
            // Sweeps start at the full ushort amplitude of 65535.
            ushort amplitude1 = 0xFFFF;
            if (!QueryFreqIteration(checkCancellation, msd, amplitude1, Iteration1)) return false;
            RaisePropertyChanged("Iteration1");

            // The bounds cover overloaded readings only; the limit sits 10 % of their range above
            // the lowest.
            var min = double.PositiveInfinity;
            var max = double.NegativeInfinity;
            var values = Iteration1.Values;
            foreach (var item in values)
            {
                if (!item.IsOverload) continue;
                if (min > item.Value) min = item.Value;
                if (max < item.Value) max = item.Value;
            }
            double limit = min + (max - min) * 0.1;

            // min > max means no reading was overloaded, since both are still infinite, so the
            // bounds are taken over all readings with a 30 % limit instead.
            if (min > max)
            {
                foreach (var item in values)
                {
                    if (min > item.Value) min = item.Value;
                    if (max < item.Value) max = item.Value;
                }
                limit = min + (max - min) * 0.3;
            }

            int imin = -1, imax = -1;
            // imin and imax become the first and last index at or below the limit; Iteration2 then
            // sweeps that span in steps of 0.1.
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i].Value > limit)
                    continue;
                if (imin < 0) imin = i;
                imax = i;
            }

            var settings = Iteration2.Settings;
            settings.MinFrequency = Settings.Index2Frequency(imin);
            settings.MaxFrequency = Settings.Index2Frequency(imax);
            settings.StepFrequency = 0.1;
            settings.StepAmplitude = Settings.StepAmplitude;

            while (true)
            {
                // sum restarts for each amplitude, so Result is the average of five consecutive
                // good sweeps at one amplitude.
                double sum = 0;
                for (var i = 1; i <= 5; i++)
                {
                    if (!QueryFreqIteration(checkCancellation, msd, amplitude1, Iteration2)) return false;
                    RaisePropertyChanged("Iteration2");
                    var values2 = Iteration2.Values;
                    // A reading equal to short.MinValue, or an overloaded minimum, abandons this
                    // amplitude and moves on to the next lower one.
                    if (values2.Any(item => item.Value == short.MinValue))
                        break;
                    var imin2 = values2.Select(item => item.Value).IndexMin();
                    if (imin2 < 0) return false;
                    if (values2[imin2].IsOverload)
                        break;
                    // The index of the minimum is converted with Iteration2's own settings, that
                    // is, with the fine range.
                    sum += Iteration2.Settings.Index2Frequency(imin2);
                    if (i != 5) continue;
                    Result = sum / 5d;
                    break;
                }
                if (Result != null) break;
                // The loop ends through Result, a failed query, or an amplitude too low for
                // another step.
                if (amplitude1 < Iteration2.Settings.StepAmplitude) return false;
                // The amplitude drops by StepAmplitude each round; the guard above keeps the
                // ushort from going below zero.
                amplitude1 -= Iteration2.Settings.StepAmplitude;
            }

            return true;
        }

        private bool Run_ElectronicsNew(Communication.Msd msd, Action checkCancellation)
        {
            Iteration1.Settings = Settings;
            var values = Iteration1.Values;

            // The amplitude falls from 65535 while it stays above 10000. Any reading over 9.5
            // means the response is too strong, so the next lower amplitude is tried. If every
            // reading is under 2, the run fails; otherwise the current sweep is kept. Once the
            // amplitude reaches 10000, the last sweep is used as it is.
            for (var amplitude = (ushort)0xFFFF; amplitude > 10000; amplitude -= Settings.StepAmplitude)
            {
                if (!QueryFreqIteration(checkCancellation, msd, amplitude, Iteration1)) return false;
                RaisePropertyChanged("Iteration1");
                if (values.Exists(item => item.Voltage > 9.5)) continue;
                if (values.TrueForAll(item => item.Voltage < 2)) return false;
                break;                
            }

            short[] ivalues = values.Select(item => item.Value).ToArray();
            if (ivalues.Length == 0) return false;

            // The result is the centre of the span above half the peak. For example, values
            // {1,5,10,6,2} give level 5, imin 1 and imax 3, and the frequencies at index 1 and 3
            // are averaged.
            var level = ivalues.Max() / 2;
            // level uses integer division, so a peak of 11 gives 5; imin counts the leading values
            // below it, and imax does the same from the end. An all-zero sweep gives level 0, so
            // imin is 0 and imax is the last index.
            var imin = ivalues.TakeWhile(value => value < level).Count();
            var imax = ivalues.Length - 1 - ivalues.Reverse().TakeWhile(value => value < level).Count();
            Result = (Settings.Index2Frequency(imin) + Settings.Index2Frequency(imax)) * 0.5;

            return true;
        }

        /// <summary>
        /// This internal entry runs the tune directly from elsewhere in the assembly; Run only
        /// forwards here.
        /// </summary>
        internal bool Run1(QueueState state, Action checkCancellation)
        {
            // Both iterations and Result are reset before either path runs, so Result is null
            // after any failure.
            Iteration1.Values.Clear();
            Iteration2.Values.Clear();
            Result = default(double?);
            return Communication.Msd.IsElectronicsOld
                ? Run_ElectronicsOld(state.Msd, checkCancellation)
                : Run_ElectronicsNew(state.Msd, checkCancellation);
        }

        protected override bool Run(QueueState state, Action checkCancellation)
        {
            return Run1(state, checkCancellation);
        }
    }
}
