using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// AutosSampler Only: Basic Setup
    /// Setting depth sampling, injection, and waste, fill the solvents, and used for this command plunger.
    /// </summary>
    public class AsBasicSetupPacket:PacketBase, IExtraIdPacket, IAutosamplerPacket
    {
        /// <summary>
        /// P and C are fixed per class and are shared by every packet in this group except C; a
        /// change here would make this class answer a different message.
        /// </summary>
        protected override byte P
        {
            get { return 11; }
        }

        protected override byte C
        {
            get { return 32; }
        }

        #region IBinarySerializable メンバ

        /// <summary>
        /// One method serves both directions, so field order here is the byte layout on the wire:
        /// 1+1+1+1+2+2+4 = 12 bytes. Reordering or resizing any line shifts every field after it.
        /// </summary>
        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => (byte)this.Autosampler, b => this.Autosampler = (AutoSamplerNumber)b);    // AutoSampler#
            wrapper.AsByte(() => (byte)this.SyringeType, b => this.SyringeType = (SyringeType)b);    // Syringe Type
            wrapper.AsByte(() => this.SamplingDepth, b => this.SamplingDepth = b);    // Sampling depth
            wrapper.AsByte(() => this.InjectionDepth, b => this.InjectionDepth = b);    // Injection Depth
            // Solvent and waste depths take two bytes each, unlike the one-byte sampling and
            // injection depths, so they can exceed 255 mm.
            wrapper.AsUInt16(() => this.SolventDepth, obj => this.SolventDepth =obj);    // Solvent Depth
            wrapper.AsUInt16(() => this.WasteDepth, obj => this.WasteDepth = obj);    // Waste Depth
            // The four trailing bytes are still consumed so the packet keeps its full length;
            // dropping this would shorten what is written and leave unread bytes when reading.
            wrapper.Skip(4);    // Not used
            // Listeners are told only after a read has filled every field, not when the packet is
            // being written out.
            if (wrapper is ReaderWrapper)
                this.RaiseUpdated();
        }

        #endregion

        #region IAutosamplerPacket メンバ

        public const string AutosamplerPropertyName = "Autosampler";
        private AutoSamplerNumber _autosampler;
        /// <summary>
        /// AutoSampler#(1=Front, 2=Rear)
        /// </summary>
        public AutoSamplerNumber Autosampler
        {
            get { return _autosampler; }
            set
            {
                // SetProperty raises a change for the Autosampler property name; the name constant
                // must match the property name.
                SetProperty(ref _autosampler, value, AutosamplerPropertyName);
            }
        }
        #endregion

        public const string SyringeTypePropertyName = "SyringeType";
        private SyringeType _syringeType;
        /// <summary>
        /// Syringe Type(1=5uL, 2=10uL, 3=25uL, 4=50uL, 5=100uL, 6=250uL)
        /// </summary>
        public SyringeType SyringeType
        {
            get { return _syringeType; }
            set
            {
                SetProperty(ref _syringeType, value, SyringeTypePropertyName);
            }
        }

        public const string SamplingDepthPropertyName = "SamplingDepth";
        private byte _samplingDepth;
        /// <summary>
        /// Sampling Depth(mm)
        /// The depth of the needle entry into the sample vial.
        /// </summary>
        public byte SamplingDepth
        {
            get { return _samplingDepth; }
            set
            {
                SetProperty(ref _samplingDepth, value, SamplingDepthPropertyName);
            }
        }

        public const string InjectionDepthPropertyName = "InjectionDepth";
        private byte _injectionDepth;
        /// <summary>
        /// Injection Depth(mm)
        /// Position of the needle tip within the inlet liner when the sample is injected.
        /// </summary>
        public byte InjectionDepth
        {
            get { return _injectionDepth; }
            set
            {
                SetProperty(ref _injectionDepth, value, InjectionDepthPropertyName);
            }
        }

        public const string SolventDepthPropertyName = "SolventDepth";
        private ushort _solventDepth;
        /// <summary>
        /// Solvent Depth(mm) 
        /// Location of the needle tip in the solvent vial.
        /// </summary>
        public ushort SolventDepth
        {
            get { return _solventDepth; }
            set
            {
                SetProperty(ref _solventDepth, value, SolventDepthPropertyName);
            }
        }

        public const string WasteDepthPropertyName = "WasteDepth";
        private ushort _wasteDepth;
        /// <summary>
        /// Waste Depth(mm) 
        /// Location of the needle tip in the static waste vial.
        /// </summary>
        public ushort WasteDepth
        {
            get { return _wasteDepth; }
            set
            {
                SetProperty(ref _wasteDepth, value, WasteDepthPropertyName);
            }
        }

        #region IPacket メンバ

        public bool IsEqualsWith(IPacket packet)
        {
            var p = packet as AsBasicSetupPacket;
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
            // Front is only the fallback if the read callback never assigns a value.
            var an = AutoSamplerNumber.Front;
            // The getter is ignored here; this reads the first byte, the autosampler number, to
            // choose the target packet before the body is parsed.
            wrapper.AsByte(() => 0, b => an = (AutoSamplerNumber)b);
            // Steps back over the byte just peeked so Serialize later reads the packet from its
            // first field.
            wrapper.Back(1);

            // Returns null when no packet in source has a matching autosampler, including when
            // source holds none of this type.
            return source.OfType<AsBasicSetupPacket>()
                .FirstOrDefault(p => p.Autosampler == an);
        }

        #endregion
    }
}
