/*
 * Opens the vacuum lock valve for a timed period after the instrument has been made electrically
 * quiet. Begin first checks for a diagnostic and for VacLkPresent, then stops analysis, sends a
 * zero scan, zeros five DAC channels and clears the filament, multiplier and dynode bits. It
 * returns null if any of the checked steps fails. The returned object then handles
 * DiagnosticReaded frames: it waits for the readbacks to settle, opens the valve for 20 seconds,
 * closes it, resends the configuration, and finally unsubscribes and sets the status to
 * WaitingForMethod.
 */
namespace Welnovel.Msd.Communication.Conversations
{
    using System;
    using System.Diagnostics;
    using Welnovel.Msd.Communication.Frames;
    using Helpers;

    class VacuumInterlockConversation : IDisposable
    {
        // Stage
        //  0  Wait voltages and check flags
        //  1  Switch on vacuum lock valve
        //  2  Wait 20 seconds
        //  3  Switch off vacuum lock valve
        //  4  Send configuration
        //  5  END
        private readonly Msd _msd;
        /// <summary>
        /// Times the valve's open period across frames.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private int _stage;
        /// <summary>
        /// Valve state captured at stage 0. The open and close writes are both built from it with
        /// VacLk set on and then off.
        /// </summary>
        private VacuumValves _valves;

        public void Dispose()
        {
            _msd.Connection.DiagnosticReaded -= OnDiagnosticReaded;
        }

        private void OnDiagnosticReaded(DiagnosticReadable d)
        {
            if (_stage == 0)
            {
                var v = d.Voltages;
                // Waits until the readbacks are near zero: rods and bender within ±20, RF detector
                // and mass set within ±0.05, multiplier within ±30 and dynode within ±100. None of
                // FilOn, MultEn or DynOn may be set. For example, RodARb = −25 keeps it waiting.
                if ((Math.Abs(v.RodARb) > 20) ||
                    (Math.Abs(v.RodBRb) > 20) ||
                    (Math.Abs(v.BenderRb) > 20) ||
                    (Math.Abs(v.RfDetRb) > 0.05) ||
                    (Math.Abs(v.MassSetRb) > 0.05) ||
                    (Math.Abs(v.MultVFb) > 30) ||
                    (Math.Abs(v.DynodeVRb) > 100) ||
                    d.DigitalInOuts.IsSetAny(DigitalState.FilOn | DigitalState.MultEn | DigitalState.DynOn))
                {
                    _msd.Log.Debug("Waiting for voltages and flags");
                    return;
                }

                _valves = d.Vacuum.Valves;
                _stage++;
            }

            if (_stage == 1)
            {
                if (!_msd.Connection.OpenValves(_valves.Set(VacuumValves.VacLk, true)))
                {
                    return;
                }

                // Timing starts only after the open request succeeds, so retried requests do not
                // count toward the 20 seconds.
                _stopwatch.Restart();
                _stage++;
            }

            if (_stage == 2)
            {
                if (_stopwatch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    return;
                }

                _stopwatch.Stop();
                _stage++;
            }

            if (_stage == 3)
            {
                // Closing is retried on each frame until it succeeds.
                if (!_msd.Connection.OpenValves(_valves.Set(VacuumValves.VacLk, false)))
                {
                    return;
                }

                _stage++;
            }

            if (_stage == 4)
            {
                if (!_msd.Connection.SendConfiguration())
                {
                    return;
                }

                _stage++;
            }

            if (_stage == 5)
            {
                Dispose();

                _msd.Log.Info("END Vacuum interlock conversation");
                _msd.Status.Stage = Stage.WaitingForMethod;

                _stage++;
            }
        }

        private VacuumInterlockConversation(Msd msd)
        {
            _msd = msd;
        }

        public static IDisposable Begin(Msd msd)
        {
            // Null means no interlock run: there is no diagnostic yet, no lock valve is
            // configured, or a preparation step failed.
            if (msd.Diagnostic == null)
            {
                return null;
            }

            if (!msd.Diagnostic.Vacuum.Config.HasFlag(DiagnosticReadableVacuumConfig.VacLkPresent))
            {
                return null;
            }

            msd.Status.Stage = Stage.Initializing;

            msd.Log.Info("BEGIN Vacuum interlock conversation");
            // The result of StopAnalysis is not checked, unlike the steps after it.
            msd.Connection.StopAnalysis(true);

            if (!msd.Connection.SendMethod(Scanning.MethodFrameComposer.ZeroScanFrame, true))
            {
                return null;
            }

            if (!msd.Connection.SetDac(DacChannel.Bender, 0))
            {
                return null;
            }

            if (!msd.Connection.SetDac(DacChannel.Multiplier, 0))
            {
                return null;
            }

            if (!msd.Connection.SetDac(DacChannel.Lens1, 0))
            {
                return null;
            }

            if (!msd.Connection.SetDac(DacChannel.Lens3, 0))
            {
                return null;
            }

            if (!msd.Connection.SetDac(DacChannel.Lens2Gate, 0))
            {
                return null;
            }

            if (!msd.Connection.SetDigital(0, DigitalState.FilOn | DigitalState.MultEn | DigitalState.DynOn))
            {
                return null;
            }

            var ic = new VacuumInterlockConversation(msd);
            msd.Connection.DiagnosticReaded -= ic.OnDiagnosticReaded;
            msd.Connection.DiagnosticReaded += ic.OnDiagnosticReaded;
            // Runs stage 0 immediately on the diagnostic checked above.
            ic.OnDiagnosticReaded(msd.Diagnostic);
            return ic;
        }
    }
}
