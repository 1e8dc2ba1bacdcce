/*
 * Brings the instrument from connection to readiness through a fixed list of stages, driven one
 * diagnostic frame at a time. Begin subscribes the handler to the connection's DiagnosticReaded
 * event and runs it at once if a diagnostic is already held. Each call advances _stage as far as
 * it can and returns at the first step that is not done yet, so that step is retried on the next
 * frame. Inside stage 5 a nested PumpConversation can run a gentle turbo pump run-up. The final
 * stage unsubscribes the handler and sets the status to WaitingForMethod.
 */
namespace Welnovel.Msd.Communication.Conversations
{
    using System;
    using Welnovel.Msd.Communication.Frames;
    using Helpers;

    class InitializeConversation : IDisposable
    {
        // Stage
        //  0  BEGIN
        //  1  Query identify
        //  2  Query counters
        //  3  Query direct input
        //  4  Stop analysis
        //  5  Molecular pump gentle run-up
        //  6  Enable turbo molecular pump
        //  7  Enable RF power
        //  8  Wait voltages
        //  9  Send configuration
        // 10  Detect polarity switch
        // 11  END
        private readonly Msd _msd;
        /// <summary>
        /// Index into the stage list above. The blocks below are sequential ifs, so a single frame
        /// can pass through several stages in a row.
        /// </summary>
        private int _stage;
        /// <summary>
        /// Non-null only while a gentle run-up is in progress in stage 5.
        /// </summary>
        private PumpConversation _pump;

        /// <summary>
        /// Stage 11 calls this itself. A caller can call it earlier to stop the sequence at
        /// whatever stage it has reached.
        /// </summary>
        public void Dispose()
        {
            _msd.Connection.DiagnosticReaded -= OnDiagnosticReaded;
        }

        private void OnDiagnosticReaded(DiagnosticReadable diagnostic)
        {
            // True when DynPol and CiPsPresent are both set or both clear. Stage 10 uses this to
            // see whether CiPsPresent follows a change of DynPol.
            bool IsFlagsEqual(DigitalState v)
            {
                return v.HasFlag(DigitalState.DynPol) == v.HasFlag(DigitalState.CiPsPresent);
            }

            if (_stage == 0)
            {
                _msd.Status.Stage = Stage.Initializing;
                _msd.Log.Info("BEGIN Initialize conversation");

                _stage++;
            }

            if (_stage == 1)
            {
                var identify = _msd.Connection.Identify;
                if (identify == null)
                {
                    // Identify has not been received yet, so this stage is retried on the next
                    // frame.
                    return;
                }

                if (identify.Flags.HasFlag(IdentifyFlags.WaitingForRom))
                {
                    return;
                }

                // A version outside 1 to 4 is only logged, and initialization still continues.
                if ((identify.HardVersion < 1) || (identify.HardVersion > 4))
                {
                    _msd.Log.Error("Unsupported version of hardware");
                }

                _stage++;
            }

            if (_stage == 2)
            {
                var counters = _msd.Flash.QueryCounters(new VacuumCounters());
                if (counters == null)
                {
                    return;
                }

                _stage++;
            }

            if (_stage == 3)
            {
                // The result is not checked, so this stage is never retried.
                _msd.Connection.QueryDirectInput();

                _stage++;
            }

            if (_stage == 4)
            {
                if (!_msd.Connection.StopAnalysis(false))
                {
                    return;
                }

                _stage++;
            }

            if (_stage == 5)
            {
                // A run-up is under way. Each frame is passed to it, and the code stays in stage 5
                // until Lap reaches 4.
                if (_pump != null)
                {
                    _pump.OnDiagnosticReaded(_msd);
                    if (_pump.Lap < 4)
                    {
                        return;
                    }

                    _pump = null;
                    _msd.Log.Info("END Molecular pump gentle run-up");
                }
                else
                {
                    // A run-up starts only when TurboPresent and SoftStart are both configured,
                    // PumpRdy is clear, and PumpGentleRunUp plus three months is earlier than now.
                    // Without an AppConfig, a new MsdAppConfig supplies that time.
                    if (diagnostic.Vacuum.Config.IsSetAll(DiagnosticReadableVacuumConfig.TurboPresent | DiagnosticReadableVacuumConfig.SoftStart))
                    {
                        if (!diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.PumpRdy))
                        {
                            if ((_msd.AppConfig ?? new MsdAppConfig()).PumpGentleRunUp.AddMonths(3) < DateTime.Now)
                            {
                                _pump = new PumpConversation();
                                _msd.Log.Info("BEGIN Molecular pump gentle run-up");
                                // The stage stays at 5, and the first lap starts on the next
                                // frame.
                                return;
                            }
                        }
                    }
                }

                _stage++;
            }

            if (_stage == 6)
            {
                // The pump is enabled only while PumpEn is clear. A failed request is retried on
                // the next frame.
                if (!diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.PumpEn))
                {
                    if (!_msd.Connection.EnableTurboMolecularPump(true))
                    {
                        return;
                    }
                }

                _stage++;
            }

            // Stages 7 to 11 need vacuum, so every frame stops here until VacOk is set.
            if (!diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.VacOk))
            {
                _msd.Log.Debug("Waiting for vacuum");
                return;
            }

            if (_stage == 7)
            {
                // SetDigital is used with bits to set first and bits to clear second, so this
                // clears RfPwrEn.
                if (!_msd.Connection.SetDigital(DigitalState.RfPwrEn, 0))
                {
                    return;
                }

                _stage++;
            }

            if (_stage == 8)
            {
                // Only old electronics are checked. Each limit is 0.9 of the voltage named in its
                // field, for example 28 × 0.9 = 25.2 and −24 × 0.9 = −21.6. All five limits must
                // be met before the stage advances.
                if (Msd.IsElectronicsOld)
                {
                    var voltages = diagnostic.Voltages;
                    if ((voltages.PsP28VRb < 25.2) ||
                        (voltages.PsP36VRb < 32.4) ||
                        (voltages.PsN24VRb > -21.6) ||
                        (voltages.PsP19VRb < 17.1) ||
                        (voltages.PsN19VRb > -17.1))
                    {
                        _msd.Log.Debug("Waiting for voltages");
                        return;
                    }
                }

                _stage++;
            }

            if (_stage == 9)
            {
                if (!_msd.Connection.SendConfiguration())
                {
                    return;
                }

                _stage++;
            }

            if (_stage == 10)
            {
                // Detection runs only when the two bits already agree. The dynode is switched off,
                // DynPol is flipped, and the digital state is read back. If the bits still agree,
                // CiPsPresent followed the flip and HasPN10kV is set. For example, if both start
                // clear and the readback shows both set, the flag is set.
                if (IsFlagsEqual(diagnostic.DigitalInOuts))
                {
                    var connection = _msd.Connection;
                    connection.SetDigital(0, DigitalState.DynOn);
                    var dynPol = diagnostic.DigitalInOuts.HasFlag(DigitalState.DynPol);
                    if (connection.SetDigital(dynPol ? 0 : DigitalState.DynPol, dynPol ? DigitalState.DynPol : 0))
                    {
                        var digital = connection.QueryDigital();
                        if (digital != null && IsFlagsEqual(digital.Value))
                        {
                            connection.Context.HasPN10kV = true;
                        }

                        // Restores DynPol to its original value. DynOn is left off.
                        connection.SetDigital(dynPol ? DigitalState.DynPol : 0, !dynPol ? DigitalState.DynPol : 0);
                    }
                }

                // The stage advances whatever the outcome, so detection is tried only once.
                _stage++;
            }

            if (_stage == 11)
            {
                Dispose();

                _msd.Log.Info("END Initialize conversation");
                _msd.Status.Stage = Stage.WaitingForMethod;

                _stage++;
            }
        }

        private InitializeConversation(Msd msd)
        {
            _msd = msd;
        }

        /// <summary>
        /// Removing the handler before adding it keeps it subscribed only once. Disposing the
        /// returned object stops the sequence.
        /// </summary>
        public static IDisposable Begin(Msd msd)
        {
            var ic = new InitializeConversation(msd);
            msd.Connection.DiagnosticReaded -= ic.OnDiagnosticReaded;
            msd.Connection.DiagnosticReaded += ic.OnDiagnosticReaded;
            if (msd.Diagnostic != null)
            {
                ic.OnDiagnosticReaded(msd.Diagnostic);
            }

            return ic;
        }

        /// <summary>
        /// One lap runs the pump past half speed, switches it off, waits for zero rotation and then
        /// waits ten minutes. Because the steps are switch cases, each call performs at most one
        /// step.
        /// </summary>
        internal class PumpConversation
        {
            // Stage
            //  0  Gentle pumping started
            //  1  Wait half speed, then switch off turbo pump
            //  2  Wait full stop
            //  3  Wait delay
            private int _stage;
            private DateTime _time;

            public int Lap { get; private set; }

            public void OnDiagnosticReaded(Msd msd)
            {
                switch (_stage)
                {
                    case 0:
                        if (!msd.Connection.EnableTurboMolecularPump(true))
                        {
                            return;
                        }

                        _stage++;
                        break;
                    case 1:
                        // Waits while rotation is 50 percent or less.
                        if (msd.TurboMolecularPump.RotationPercent <= 50)
                        {
                            return;
                        }

                        if (!msd.Connection.EnableTurboMolecularPump(false))
                        {
                            return;
                        }

                        _stage++;
                        break;
                    case 2:
                        if (!msd.TurboMolecularPump.RotationPercent.IsZero())
                        {
                            return;
                        }

                        // The deadline uses UTC, so local clock changes do not alter the
                        // ten-minute wait.
                        _time = DateTime.UtcNow.AddMinutes(10);
                        _stage++;
                        break;
                    case 3:
                        if (DateTime.UtcNow < _time)
                        {
                            return;
                        }

                        // Going back to stage 0 starts the next lap on the following call.
                        _stage = 0;
                        Lap++;
                        break;
                }
            }
        }
    }
}
