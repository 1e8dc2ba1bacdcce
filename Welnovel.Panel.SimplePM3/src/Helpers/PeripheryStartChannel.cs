/*
 * Start channel for peripheral devices that keeps its analysis time in a local field. Its stage
 * moves only through the base class triggers: running the method marks it Ready, and a one-shot
 * timer moves it to Stop three seconds later.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.CommonPM3;
using System.Threading;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    public class PeripheryStartChannel : VirtualStartChannel
    {

        /// <summary>
        /// Starts at 1, matching the 1.0 minutes the base class assigns to the analysis time param.
        /// </summary>
        double _time=1;    

        public PeripheryStartChannel(IInstrument instrument)
            : base(instrument)
        {
        }

        protected override bool TimeSet(double time)
        {
            _time = time;
            return true;
        }

        protected override double TimeGet()
        {
            return _time;
        }

        protected override InstrumentStage GetStage()
        {
            // Returns the base stage itself, so the timer's copy of GetStage into Stage never
            // changes anything.
            return Stage;
        }

        protected override void Start()
        {
            
        }

        protected override void Stop()
        {
            
        }

        protected override void RunMethod()
        {
            Stage = InstrumentStage.Ready;

            // The timer fires once after 3000 ms; a period of 0 stops it from repeating.
            new Timer((state) => Stage = InstrumentStage.Stop).Change(3000, 0);
        }
    }
}
