/*
 * Holds one reusable instance of each inbound frame type and enumerates them in a fixed order, so
 * a frame can be found by its Id. Because the instances are reused, each Read overwrites the
 * earlier contents, and anyone holding a reference sees the newest decoded data. The instances are
 * created with the container and kept in readonly fields, so each property returns the same object
 * for the container's whole life.
 */
using System.Collections.Generic;
using Welnovel.Msd.Communication.Helpers;
using System.Collections;

namespace Welnovel.Msd.Communication.Frames
{
    internal class ReadableFrames : IEnumerable<IReadableFrame>
    {
        private readonly AckReadable _ack = new AckReadable();
        public AckReadable Ack
        {
            get { return this._ack; }
        }

        private readonly NackReadable _nack = new NackReadable();
        public NackReadable Nack
        {
            get { return this._nack; }
        }

        private readonly IdentifyReadable _identify = new IdentifyReadable();
        public IdentifyReadable Identify
        {
            get { return this._identify; }
        }

        private readonly DiagnosticReadable _diagnostic = new DiagnosticReadable();
        public DiagnosticReadable Diagnostic
        {
            get { return this._diagnostic; }
        }

        private readonly AlarmsReadable _alarms = new AlarmsReadable();
        public AlarmsReadable Alarms
        {
            get { return this._alarms; }
        }

        private readonly ElectDataReadable _electData = new ElectDataReadable();
        public ElectDataReadable ElectData
        {
            get { return this._electData; }
        }

        private readonly EndScanSpecReadable _endScanSpec = new EndScanSpecReadable();
        public EndScanSpecReadable EndScanSpec
        {
            get { return this._endScanSpec; }
        }

        private readonly ConfigurationReadable _configuration = new ConfigurationReadable();
        public ConfigurationReadable Configuration
        {
            get { return this._configuration; }
        }

        private readonly DigitalReadable _digital = new DigitalReadable();
        public DigitalReadable Digital
        {
            get { return this._digital; }
        }

        private readonly FlashReadable _flash = new FlashReadable();
        public FlashReadable Flash
        {
            get { return this._flash; }
        }

        private readonly VacuumReadable _vacuum = new VacuumReadable();
        public VacuumReadable Vacuum
        {
            get { return this._vacuum; }
        }

        private readonly DirectInputReadable _directInput = new DirectInputReadable();
        public DirectInputReadable DirectInput
        {
            get { return this._directInput; }
        }

        private readonly FreqReadable _freq = new FreqReadable();
        public FreqReadable Freq
        {
            get { return this._freq; }
        }

        private readonly LensReadable _lens = new LensReadable();
        public LensReadable Lens
        {
            get { return this._lens; }
        }

        private readonly GainReadable _gain = new GainReadable();
        public GainReadable Gain
        {
            get { return this._gain; }
        }

        private readonly ProxyReadable _proxy = new ProxyReadable();
        public ProxyReadable Proxy
        {
            get { return this._proxy; }
        }

        /// <summary>
        /// The enumeration yields the 16 instances in the same order as the fields. A new inbound
        /// frame needs both a field and a yield line here before enumeration will find it.
        /// </summary>
        public IEnumerator<IReadableFrame> GetEnumerator()
        {
            yield return this.Ack;
            yield return this.Nack;
            yield return this.Identify;
            yield return this.Diagnostic;
            yield return this.Alarms;
            yield return this.ElectData;
            yield return this.EndScanSpec;
            yield return this.Configuration;
            yield return this.Digital;
            yield return this.Flash;
            yield return this.Vacuum;
            yield return this.DirectInput;
            yield return this.Freq;
            yield return this.Lens;
            yield return this.Gain;
            yield return this.Proxy;
        }

        /// <summary>
        /// The non-generic enumerator just forwards to the generic one.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
