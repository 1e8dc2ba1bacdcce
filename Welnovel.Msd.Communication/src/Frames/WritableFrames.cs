/*
 * Holds one long-lived outbound frame instance per type, reached through properties that always
 * return the same object. Anything set on an instance therefore stays until it is overwritten.
 * Several ids mirror entries in ReadableFrames: Identify, Lens and Freq share 0x02, 0x22 and 0x23
 * with their readable counterparts, GetFlash uses 0x38 as FlashReadable does, and Flash writes
 * with 0x39. The enumeration gives a fixed order for looking frames up.
 */
using System.Collections.Generic;
using System.Collections;

namespace Welnovel.Msd.Communication.Frames
{
    internal class WritableFrames : IEnumerable<IWritableFrame>
    {
        private readonly IdentifyWritable _identify = new IdentifyWritable();
        public IdentifyWritable Identify
        {
            get { return this._identify; }
        }

        private readonly DiagnosticWritable _diagnostic = new DiagnosticWritable();
        public DiagnosticWritable Diagnostic
        {
            get { return this._diagnostic; }
        }

        private readonly AlarmsWritable _alarms = new AlarmsWritable();
        public AlarmsWritable Alarms
        {
            get { return this._alarms; }
        }

        /// <summary>
        /// Method keeps its Segments list across sends because Write never clears it, so segments
        /// added for one method remain for the next unless they are removed.
        /// </summary>
        private readonly MethodWritable _method = new MethodWritable();
        public MethodWritable Method
        {
            get { return this._method; }
        }

        private readonly StopMethodWritable _stopMethod = new StopMethodWritable();
        public StopMethodWritable StopMethod
        {
            get { return this._stopMethod; }
        }

        private readonly SoftStartWritable _softStart = new SoftStartWritable();
        public SoftStartWritable SoftStart
        {
            get { return this._softStart; }
        }

        private readonly RepeatElectDataWritable _repeatElectData = new RepeatElectDataWritable();
        public RepeatElectDataWritable RepeatElectData
        {
            get { return this._repeatElectData; }
        }

        private readonly AckElectDataWritable _ackElectData = new AckElectDataWritable();
        public AckElectDataWritable AckElectData
        {
            get { return this._ackElectData; }
        }

        private readonly ConfigurationWritable _configuration = new ConfigurationWritable();
        public ConfigurationWritable Configuration
        {
            get { return this._configuration; }
        }

        private readonly GetConfigurationWritable _getConfiguration = new GetConfigurationWritable();
        public GetConfigurationWritable GetConfiguration
        {
            get { return this._getConfiguration; }
        }

        private readonly SaveConfigurationWritable _saveConfiguration = new SaveConfigurationWritable();
        public SaveConfigurationWritable SaveConfiguration
        {
            get { return this._saveConfiguration; }
        }

        private readonly ChangeIpWritable _changeIp = new ChangeIpWritable();
        public ChangeIpWritable ChangeIp
        {
            get { return this._changeIp; }
        }

        private readonly SetDigitalWritable _setDigital = new SetDigitalWritable();
        public SetDigitalWritable SetDigital
        {
            get { return this._setDigital; }
        }

        private readonly GetDigitalWritable _getDigital = new GetDigitalWritable();
        public GetDigitalWritable GetDigital
        {
            get { return this._getDigital; }
        }

        /// <summary>
        /// Flash keeps its Page and its 256-byte buffer after a write; the buffer is filled in
        /// place.
        /// </summary>
        private readonly FlashWritable _flash = new FlashWritable();
        public FlashWritable Flash
        {
            get { return this._flash; }
        }

        /// <summary>
        /// GetFlash carries only a page number, and its reply comes back under the same id.
        /// </summary>
        private readonly GetFlashWritable _getFlash = new GetFlashWritable();
        public GetFlashWritable GetFlash
        {
            get { return this._getFlash; }
        }

        private readonly VacuumWritable _vacuum = new VacuumWritable();
        public VacuumWritable Vacuum
        {
            get { return this._vacuum; }
        }

        private readonly DirectInputWritable _directInput = new DirectInputWritable();
        public DirectInputWritable DirectInput
        {
            get { return this._directInput; }
        }

        private readonly DacWritable _dac = new DacWritable();
        public DacWritable Dac
        {
            get { return this._dac; }
        }

        /// <summary>
        /// Freq writes its four fields raw, with no scaling.
        /// </summary>
        private readonly FreqWritable _freq = new FreqWritable();
        public FreqWritable Freq
        {
            get { return this._freq; }
        }

        /// <summary>
        /// Lens converts its start and end values when the frame is written, using the context
        /// passed to Write.
        /// </summary>
        private readonly LensWritable _lens = new LensWritable();
        public LensWritable Lens
        {
            get { return this._lens; }
        }

        private readonly GainWritable _gain = new GainWritable();
        public GainWritable Gain
        {
            get { return this._gain; }
        }

        /// <summary>
        /// MainRom and VacuumRom both start with Bytes null, and each sends its array with no
        /// length prefix.
        /// </summary>
        private readonly MainRomWritable _mainRom = new MainRomWritable();
        public MainRomWritable MainRom
        {
            get { return this._mainRom; }
        }

        private readonly VacuumRomWritable _vacuumRom = new VacuumRomWritable();
        public VacuumRomWritable VacuumRom
        {
            get { return this._vacuumRom; }
        }

        /// <summary>
        /// ExitRom, like Identify, sends only its id, with an empty payload.
        /// </summary>
        private readonly ExitRomWritable _exitRom = new ExitRomWritable();
        public ExitRomWritable ExitRom
        {
            get { return this._exitRom; }
        }

        private readonly ChangeSerialIdWritable _changeSerialId = new ChangeSerialIdWritable();
        public ChangeSerialIdWritable ChangeSerialId
        {
            get { return this._changeSerialId; }
        }

        private readonly ProxyWritable _proxy = new ProxyWritable();
        public ProxyWritable Proxy
        {
            get { return this._proxy; }
        }

        /// <summary>
        /// This is the enumeration order callers see, and it is fixed in code. Adding an outbound
        /// frame means adding both a field and a yield line here before enumeration will find it.
        /// </summary>
        public IEnumerator<IWritableFrame> GetEnumerator()
        {
            yield return this.Identify;
            yield return this.Diagnostic;
            yield return this.Alarms;
            yield return this.StopMethod;
            yield return this.SoftStart;
            yield return this.RepeatElectData;
            yield return this.AckElectData;
            yield return this.Configuration;
            yield return this.GetConfiguration;
            yield return this.SaveConfiguration;
            yield return this.ChangeIp;
            yield return this.SetDigital;
            yield return this.GetDigital;
            yield return this.Flash;
            yield return this.GetFlash;
            yield return this.Vacuum;
            yield return this.DirectInput;
            yield return this.Dac;
            yield return this.Freq;
            yield return this.Lens;
            yield return this.Gain;
            yield return this.MainRom;
            yield return this.VacuumRom;
            yield return this.ExitRom;
            yield return this.ChangeSerialId;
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
