/*
 * Carries the first half of an autosampler method's settings: wash counts and volumes for solvents
 * A and B and for the sample, plus plunger repeats and the volume removed between injections.
 * Serialize walks twelve one-byte fields through the wrapper in a fixed order, and when the
 * wrapper is a ReaderWrapper it calls RaiseUpdated once after the last field. Every property
 * setter goes through SetProperty with its matching name constant. SelectPacket peeks at the
 * leading autosampler byte to choose an existing instance from a collection, and IsEqualsWith
 * matches instances by type and autosampler alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// AutosSampler Only: Method Setup(Part 1 of 2 – Type=23)
    /// </summary>
    public class AsMethodSetup23 : PacketBase, IExtraIdPacket, IAutosamplerPacket
    {
        protected override byte P
        {
            get { return 11; }
        }

        /// <summary>
        /// C is 35 here, which sets this packet apart from the other autosampler packets that also
        /// use P = 11 (basic setup 32, solvent/waste 33 and 34, method part two 36).
        /// </summary>
        protected override byte C
        {
            get { return 35; }
        }

        #region IBinarySerializable メンバ

        /// <summary>
        /// The call order is the byte order of the body: twelve single-byte fields with no padding,
        /// twelve bytes in all, so inserting, removing or reordering a line shifts every later
        /// field.
        /// </summary>
        public override void Serialize(Wrapper wrapper)
        {
            // This must stay the first field, because SelectPacket reads the first byte of the
            // body as the autosampler number.
            wrapper.AsByte(() => (byte)this.Autosampler, b => this.Autosampler = (AutoSamplerNumber)b); //    AutoSampler# (1=Front, 2=Rear)
            // The method number is carried here but plays no part in IsEqualsWith or SelectPacket.
            wrapper.AsByte(() => this.MethodNumber, b => this.MethodNumber = b);   //Method#
            wrapper.AsByte(() => this.SolventAPrewashes, b => this.SolventAPrewashes = b);//   Solvent A Prewashes
            wrapper.AsByte(() => this.SolventAPostwashes, b => this.SolventAPostwashes = b);//Solvent A Postwashes
            // Wash volumes are single bytes in µL with no scaling, so each is limited to 0 to 255
            // µL; the plunger volume below has the same limit.
            wrapper.AsByte(() => this.SolventAWashVolume, b => this.SolventAWashVolume = b);// Solvent A Wash Volume (uL)
            wrapper.AsByte(() => this.SolventBPrewashes, b => this.SolventBPrewashes = b);// Solvent B Prewashes
            wrapper.AsByte(() => this.SolventBPostwashes, b => this.SolventBPostwashes = b);// Solvent B Postwashes
            wrapper.AsByte(() => this.SolventBWashVolume, b => this.SolventBWashVolume = b);// Solvent B Wash Volume (uL)
            wrapper.AsByte(() => this.SampleWashes, b => this.SampleWashes = b);// Sample Washes
            wrapper.AsByte(() => this.SampleWashVolume, b => this.SampleWashVolume = b);// Sample Wash Volume (uL)
            wrapper.AsByte(() => this.PlungerTimes, b => this.PlungerTimes = b);// Plunger Times
            wrapper.AsByte(() => this.PlungerVolume, b => this.PlungerVolume = b);// Plunger Volume to be removed between injections (uL)
            // Only on reading, and only after all twelve fields have been assigned, is
            // RaiseUpdated called, so it fires once per packet.
            if (wrapper is ReaderWrapper)
                this.RaiseUpdated();
        }

        #endregion

        #region IAutosamplerPacket メンバ

        /// <summary>
        /// Each name constant spells the property it belongs to and is handed to SetProperty by
        /// that property's setter; the same pattern repeats for every property below.
        /// </summary>
        public const string AutoSamplerPropertyName = "Autosampler";
        private AutoSamplerNumber _autoSampler;
        /// <summary>
        /// AutoSampler#(1=Front, 2=Rear)
        /// </summary>
        public AutoSamplerNumber Autosampler
        {
            get { return _autoSampler; }
            set
            {
                SetProperty(ref _autoSampler, value, AutoSamplerPropertyName);
            }
        }
        #endregion

        public const string MethodNumberPropertyName = "MethodNumber";
        private byte _methodNumber;
        /// <summary>
        /// Method#
        /// </summary>
        public byte MethodNumber
        {
            get { return _methodNumber; }
            set
            {
                SetProperty(ref _methodNumber, value, MethodNumberPropertyName);
            }
        }

        public const string SolventAPrewashesPropertyName = "SolventAPrewashes";
        private byte _solventAPrewashes;
        /// <summary>
        /// Solvent A Prewashes
        /// </summary>
        public byte SolventAPrewashes
        {
            get { return _solventAPrewashes; }
            set
            {
                SetProperty(ref _solventAPrewashes, value, SolventAPrewashesPropertyName);
            }
        }

        public const string SolventAPostwashesPropertyName = "SolventAPostwashes";
        private byte _solventAPostwashes;
        /// <summary>
        /// Solvent A Postwashes
        /// </summary>
        public byte SolventAPostwashes
        {
            get { return _solventAPostwashes; }
            set
            {
                SetProperty(ref _solventAPostwashes, value, SolventAPostwashesPropertyName);
            }
        }

        public const string SolventAWashVolumePropertyName = "SolventAWashVolume";
        private byte _solventAWashVolume;
        /// <summary>
        /// Solvent A Wash Volume (uL)
        /// </summary>
        public byte SolventAWashVolume
        {
            get { return _solventAWashVolume; }
            set
            {
                SetProperty(ref _solventAWashVolume, value, SolventAWashVolumePropertyName);
            }
        }

        public const string SolventBPrewashesPropertyName = "SolventBPrewashes";
        private byte _solventBPrewashes;
        /// <summary>
        /// Solvent B Prewashes
        /// </summary>
        public byte SolventBPrewashes
        {
            get { return _solventBPrewashes; }
            set
            {
                SetProperty(ref _solventBPrewashes, value, SolventBPrewashesPropertyName);
            }
        }

        public const string SolventBPostwashesPropertyName = "SolventBPostwashes";
        private byte _solventBPostwashes;
        /// <summary>
        /// Solvent B Postwashes
        /// </summary>
        public byte SolventBPostwashes
        {
            get { return _solventBPostwashes; }
            set
            {
                SetProperty(ref _solventBPostwashes, value, SolventBPostwashesPropertyName);
            }
        }

        public const string SolventBWashVolumePropertyName = "SolventBWashVolume";
        private byte _solventBWashVolume;
        /// <summary>
        /// Solvent B Wash Volume (uL)
        /// </summary>
        public byte SolventBWashVolume
        {
            get { return _solventBWashVolume; }
            set
            {
                SetProperty(ref _solventBWashVolume, value, SolventBWashVolumePropertyName);
            }
        }

        public const string SampleWashesPropertyName = "SampleWashes";
        private byte _sampleWashes;
        /// <summary>
        /// Sample Washes
        /// </summary>
        public byte SampleWashes
        {
            get { return _sampleWashes; }
            set
            {
                SetProperty(ref _sampleWashes, value, SampleWashesPropertyName);
            }
        }

        public const string SampleWashVolumePropertyName = "SampleWashVolume";
        private byte _sampleWashVolume;
        /// <summary>
        /// Sample Wash Volume (uL)
        /// </summary>
        public byte SampleWashVolume
        {
            get { return _sampleWashVolume; }
            set
            {
                SetProperty(ref _sampleWashVolume, value, SampleWashVolumePropertyName);
            }
        }

        public const string PlungerTimesPropertyName = "PlungerTimes";
        private byte _plungerTimes;
        /// <summary>
        /// Plunger Times
        /// </summary>
        public byte PlungerTimes
        {
            get { return _plungerTimes; }
            set
            {
                SetProperty(ref _plungerTimes, value, PlungerTimesPropertyName);
            }
        }

        public const string PlungerVolumePropertyName = "PlungerVolume";
        private byte _plungerVolume;
        /// <summary>
        /// Plunger Volume to be removed between injections (uL)
        /// </summary>
        public byte PlungerVolume
        {
            get { return _plungerVolume; }
            set
            {
                SetProperty(ref _plungerVolume, value, PlungerVolumePropertyName);
            }
        }

        #region IPacket メンバ

        /// <summary>
        /// Only the type and the autosampler are compared: two AsMethodSetup23 packets for the same
        /// autosampler but different method numbers count as equal, and null or any other packet
        /// type gives false.
        /// </summary>
        public bool IsEqualsWith(IPacket packet)
        {
            var p = packet as AsMethodSetup23;
            return p != null && p.Autosampler == Autosampler;
        }

        /// <summary>
        /// AutosamplerNumberで絞込み
        /// </summary>
        /// <param name="source"></param>
        /// <param name="wrapper"></param>
        /// <returns></returns>
        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            // Front is the value used if the setter lambda below never runs.
            var an = AutoSamplerNumber.Front;
            // The getter returning 0 is a placeholder; the setter captures the first byte of the
            // body as the autosampler number.
            wrapper.AsByte(() => 0, b => an = (AutoSamplerNumber)b);
            // Back(1) rewinds the byte just consumed, leaving the wrapper where it was before the
            // peek.
            wrapper.Back(1);

            // Returns the first AsMethodSetup23 in source whose Autosampler equals the peeked
            // byte, or null when there is none; a body starting with 2 picks the instance whose
            // Autosampler has the value 2.
            return source.OfType<AsMethodSetup23>()
                .FirstOrDefault(p => p.Autosampler == an);
        }

        #endregion
    }
}
