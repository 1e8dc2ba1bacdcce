/*
 * Binds the shared start channel to an MSD processor taken from the instrument, when the
 * instrument offers one. Analysis time is written to the processor's SessionTime and read back
 * from MsdSessionTime. Outside Work, the base timer copies the processor's stage. Start and stop
 * hooks do nothing here.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    public class MsdVirtualStartChannel : VirtualStartChannel
    {
        private readonly IMsdProcessor _msd;

        public MsdVirtualStartChannel(IInstrument instrument) : base(instrument)
        {
            var msdPlug = instrument as IMsdSupport;

            // Without IMsdSupport, _msd stays null and Preparing is never set, so GetStage reports
            // NotReady and TimeGet reports 0.
            if (msdPlug == null) return;

            _msd = msdPlug.MsdProcessor;

            Stage = InstrumentStage.Preparing;
        }

        protected override void Start()
        {
        }

        protected override void Stop()
        {
        }

        /// <summary>
        /// Only marks the channel Ready; the next timer tick replaces this with the processor's
        /// stage.
        /// </summary>
        protected override void RunMethod()
        {
            Stage = InstrumentStage.Ready;
        }

        protected override bool TimeSet(double time)
        {
            // Rejects the value when no processor exists, like TimeGet reads 0.
            if (_msd == null) return false;
            _msd.SessionTime = time;
            return true;
        }

        protected override double TimeGet()
        {
            return _msd == null ? 0 : _msd.MsdSessionTime;
        }

        protected override InstrumentStage GetStage()
        {
            return _msd != null ? _msd.InstrumentStage : InstrumentStage.NotReady;
        }
    }
}
