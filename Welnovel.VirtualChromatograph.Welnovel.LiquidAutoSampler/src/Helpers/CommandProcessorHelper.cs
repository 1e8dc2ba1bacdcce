using System;
using System.Threading;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Binary Command Helper
    /// </summary>
    public static class CommandProcessorHelper
    {
        /// <summary>
        /// Wait function
        /// </summary>
        /// <param name="time">Time</param>
        /// <param name="interval">Interval</param>
        /// <param name="condition">Condition</param>
        /// <param name="stop">Stop condition</param>
        /// <param name="action">Action</param>
        public static bool WaitFor(int time, int interval, Func<bool> condition, Func<bool> stop = null,
            Action action = null)
        {
            // Integer division: time 1000 with interval 100 gives 10 polls per timeout period; a
            // zero interval throws here.
            var number = time / interval;
            var currentNumber = number;

            // A null condition counts as already met and returns true at once.
            while (condition != null && condition.Invoke() == false)
            {
                // Post-decrement, so the timeout fires after number+1 polls; with an action it
                // runs and the countdown restarts, without one the wait fails.
                if (currentNumber-- == 0)
                {
                    if (action != null)
                        action.Invoke();
                    else return false;
                    currentNumber = number;
                }

                // Stop is checked only after the timeout test, so a timeout without action wins
                // over a pending stop.
                if (stop != null && stop.Invoke() == true)
                {
                    return false;
                }
                Thread.Sleep(interval);
            }
            return true;
        }

        /// <summary>
        /// Wait function
        /// </summary>
        /// <param name="condition">Condition</param>
        /// <param name="stop">Stop condition</param>
        public static bool WaitWhile(Func<bool> condition, Func<bool> stop)
        {
            // Unlike WaitFor there is no timeout: this polls every 100 ms until the condition
            // holds or stop returns true.
            while (condition != null && condition.Invoke() == false)
            {
                if (stop != null && stop.Invoke() == true)
                {
                    return false;
                }

                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>
        /// Возврат номера флекона
        /// </summary>
        /// <param name="index">Номер последовательности флеконов</param>
        /// <returns>Номер флекона</returns>
        public static byte SolventVialPositionConverter(byte index)
        {
            // Solvent vials 1 to 4 map onto device positions 250 to 253; any other index yields 0.
            switch (index)
            {
                case 1:// vial A
                    return 250;
                case 2:// vial B
                    return 251;
                case 3:// vial C
                    return 252;
                case 4:// vial D
                    return 253;
                default:
                    return 0;
            }
        }
    }
}
