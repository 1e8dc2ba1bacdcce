/*
 * Tells registration handlers whether the registration used a run-time key.
 */
using System;

namespace Welnovel.Analytic3.UserControls
{
    public class RegisteredEventArgs : EventArgs
    {
        public RegisteredEventArgs(bool runTime)
        {
            IsRunTime = runTime;
        }

        public bool IsRunTime { get; private set; }
    }
}
