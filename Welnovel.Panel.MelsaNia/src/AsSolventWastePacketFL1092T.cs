/*
 * Carries the volume setting of one solvent or waste bottle on one autosampler. Serialize moves
 * the autosampler, the bottle number, an unused type byte, the volume in tenths and eight padding
 * bytes, twelve bytes in all, and calls RaiseUpdated after reading. SelectPacket and IsEqualsWith
 * key instances on the autosampler only, so for those two methods the bottle number does not tell
 * instances apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// AutosSampler Only: Solvent and Waste Volume settings, Version 1.092T
    /// Setting Solvent and Waste volumes
    /// </summary>
    public class AsSolventWastePacketFL1092T : PacketBase,IExtraIdPacket,IAutosamplerPacket
    {
        protected override byte P
        {
            get { return 11; }
        }

        /// <summary>
        /// C is 33, under the P of 11 shared with the other autosampler packets.
        /// </summary>
        protected override byte C
        {
            get { return 33; }
        }

        #region IBinarySerializable メンバ

        public override void Serialize(Wrapper wrapper)
        {
            // This must stay first, because SelectPacket reads this byte as the autosampler
            // number.
            wrapper.AsByte(() => (byte)this.Autosampler, b => this.Autosampler = (AutoSamplerNumber)b);    // AutoSampler#
            wrapper.AsByte(() => (byte)this.SolventWasteNo, b => this.SolventWasteNo = (SolventWasteNo)b);    //Solvent/Waste bottle#
            // The type slot is always written as 0 and any value read is discarded; this class
            // keeps no type property.
            wrapper.AsByte(() => 0, b=>{});         //Type
            // The byte holds the volume times ten: 2.5 mL is sent as 25, and one byte caps it at
            // 25.5 mL.
            wrapper.AsByte(() => this.SolventWasteVolume * 10, d => this.SolventWasteVolume = d / 10); //Volume * 10  ${value} / 10
            // Eight unused bytes pad the body to twelve bytes.
            wrapper.Skip(8);            // Not used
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
                SetProperty(ref _autosampler, value, AutosamplerPropertyName);
            }
        }
        #endregion

        public const string SolventWasteNoPropertyName = "SolventWasteNo";
        private SolventWasteNo _solventWasteNo;
        /// <summary>
        /// Solvent/Waste bottle#(1=None, 2=Solvent A, 3=Solvent B, 4=Rinse 1, 5=Rinse 2, 6=Waste A, 7=Waste B, 8=Waste 3, 9=Rinse Waste)
        /// </summary>
        public SolventWasteNo SolventWasteNo
        {
            get { return _solventWasteNo; }
            set
            {
                SetProperty(ref _solventWasteNo, value, SolventWasteNoPropertyName);
            }
        }

        public const string SolventWasteVolumePropertyName = "SolventWasteVolume";
        private double _solventWasteVolume;
        /// <summary>
        /// Volume(* 10)(mL)
        /// </summary>
        public double SolventWasteVolume
        {
            get { return _solventWasteVolume; }
            set
            {
                SetProperty(ref _solventWasteVolume, value, SolventWasteVolumePropertyName);
            }
        }

        #region IPacket メンバ

        /// <summary>
        /// Packets for the same autosampler count as equal even when their bottle numbers differ;
        /// null or another type gives false.
        /// </summary>
        public bool IsEqualsWith(IPacket packet)
        {
            var p = packet as AsSolventWastePacketFL1092T;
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
            var an = AutoSamplerNumber.Front;
            // The placeholder getter writes nothing of use; the setter captures the leading
            // autosampler byte, with Front kept if it never runs.
            wrapper.AsByte(() => 0, b => an = (AutoSamplerNumber)b);
            // Rewinds the byte just peeked, leaving the wrapper where it was.
            wrapper.Back(1);

            // Returns the first AsSolventWastePacketFL1092T with that autosampler, or null when
            // none matches.
            return source.OfType<AsSolventWastePacketFL1092T>()
                .FirstOrDefault(p => p.Autosampler == an);
        }

        #endregion
    }
}
