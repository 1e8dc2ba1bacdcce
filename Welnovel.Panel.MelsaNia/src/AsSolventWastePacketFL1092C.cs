using System;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// AutosSampler Only: Solvent and Waste Volume settings, Version 1.092C
    /// Setting Solvent and Waste volumes
    /// </summary>
    public class AsSolventWastePacketFL1092C : PacketBase
    {
        protected override byte P
        {
            get { return 11; }
        }

        protected override byte C
        {
            get { return 34; }
        }

        #region IBinarySerializable メンバ

        /// <summary>
        /// This variant has no autosampler byte and so no SelectPacket; layout is 1+1+1+9 = 12
        /// bytes.
        /// </summary>
        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => this.SolventWasteNo, b => this.SolventWasteNo = b);    //Solvent/Waste bottle#
            wrapper.AsByte(() => this.Type, b => this.Type = b);         //Type
            // Volume is sent in tenths of a mL in one byte, so 1.2 mL goes out as 12 and 12 read
            // back becomes 1.2.
            wrapper.AsByte(() => this.Volume * 10, d => this.Volume = d / 10); //Volume * 10  ${value} / 10
            // Nine bytes of padding take the place of the autosampler byte found in the 1.092T
            // layout, so both stay 12 bytes.
            wrapper.Skip(9);            // Not used
            if (wrapper is ReaderWrapper)
                this.RaiseUpdated();
        }

        #endregion

        public const string SolventWasteNoPropertyName = "SolventWasteNo";
        private byte _solventWasteNo;
        /// <summary>
        /// Solvent/Waste bottle#(1=None, 2=Solvent A, 3=Solvent B, 4=Rinse 1, 5=Rinse 2, 6=Waste A, 7=Waste B, 8=Waste 3, 9=Rinse Waste)
        /// </summary>
        public byte SolventWasteNo
        {
            get { return _solventWasteNo; }
            set
            {
                SetProperty(ref _solventWasteNo, value, SolventWasteNoPropertyName);
            }
        }

        public const string TypePropertyName = "Type";
        private byte _type;
        /// <summary>
        /// Type
        /// </summary>
        public byte Type
        {
            get { return _type; }
            set
            {
                SetProperty(ref _type, value, TypePropertyName);
            }
        }

        public const string VolumePropertyName = "Volume";
        private double _volume;
        /// <summary>
        /// Volume(* 10)(mL)
        /// </summary>
        public double Volume
        {
            get { return _volume; }
            set
            {
                SetProperty(ref _volume, value, VolumePropertyName);
            }
        }
    }
}
