/*
 * Reads and writes the inlet working mode of one channel through a Wrapper, using the same ordered
 * getter and setter calls for both directions. Serialize takes the channel number and inlet type,
 * then branches on the type: split inlets carry only a ratio, while splitless inlets carry purge
 * mode, time and flow. After a read, one update is raised. SelectPacket peeks the channel byte and
 * rewinds it, so the packet for that channel can be found before its Serialize runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia {
    internal class WorkingModeExtendPacket : PacketBase, IExtraIdPacket {
        public string ChannelNoPropertyName = "ChannelNo";
        private Byte _channelNo;
        public string InletTypePropertyName = "InletType";
        private InletType _inletType;
        public string SplitRatioPropertyName = "SplitRatio";
        private Double _splitRatio;
        public string SeptumPurgeModePropertyName = "SeptumPurgeMode";
        private SeptumPurgeMode _septumPurgeMode;
        public string PurgeTimePropertyName = "PurgeTime";
        private Double _purgeTime;
        public string PurgeFlowPropertyName = "PurgeFlow";
        private Double _purgeFlow;

        protected override byte P {
            get { return 0x08; }
        }

        protected override byte C {
            get { return 0x23; }
        }

        /// <summary>
        /// Both branches cover the same span after the two header bytes: Split has 2 bytes of ratio
        /// plus 8 skipped, and Splitless has 1 + 1 skipped + 4 + 4.
        /// </summary>
        public override void Serialize(Wrapper wrapper) {
            wrapper.AsByte(() => ChannelNo, b => ChannelNo = b);
            wrapper.AsByte(() => (byte)InletType, b => InletType = (InletType)b);
            // On a read, InletType was decoded by the line above, so the body layout follows the
            // received type. Any other type throws after ChannelNo and InletType are already set.
            switch (InletType) {
                case InletType.Split:
                    // Scaled by 10, so a SplitRatio of 25.5 is written as 255.
                    wrapper.AsUInt16(() => SplitRatio * 10, obj => SplitRatio = obj / 10);
                    wrapper.Skip(8);
                    break;
                case InletType.Splitless:
                    wrapper.AsByte(() => (byte)SeptumPurgeMode, b => SeptumPurgeMode = (SeptumPurgeMode)b);
                    wrapper.Skip(1);
                    // Scaled by 60000, so a PurgeTime of 0.75 is written as 45000.
                    wrapper.AsUInt32(() => PurgeTime*60000, u => PurgeTime = u/60000);
                    wrapper.AsUInt32(() => PurgeFlow * 100, d => PurgeFlow = d / 100);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Raised only after reading, once all fields for the chosen type are set.
            if(wrapper is ReaderWrapper) {
                this.RaiseUpdated();
            }
        }

        public byte ChannelNo {
            get => this._channelNo;
            set => this.SetProperty(ref this._channelNo, value, () => this.ChannelNo);
        }

        public InletType InletType {
            get => this._inletType;
            set => this.SetProperty(ref this._inletType, value, () => this.InletType);
        }

        public double SplitRatio {
            get => this._splitRatio;
            set => this.SetProperty(ref this._splitRatio, value, () => this.SplitRatio);
        }

        public SeptumPurgeMode SeptumPurgeMode {
            get => this._septumPurgeMode;
            set => this.SetProperty(ref this._septumPurgeMode, value, () => this.SeptumPurgeMode);
        }

        public double PurgeTime {
            get => this._purgeTime;
            set => this.SetProperty(ref this._purgeTime, value, () => this.PurgeTime);
        }

        public double PurgeFlow {
            get => this._purgeFlow;
            set => this.SetProperty(ref this._purgeFlow, value, () => this.PurgeFlow);
        }

        #region Implementation of IExtraIdPacket

        /// <summary>
        /// Returns the first packet in source whose ChannelNo equals the peeked byte, or null if
        /// none matches.
        /// </summary>
        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper) {
            int channel = 0;
            wrapper.AsByte(()=>channel,i=>channel=i);
            // Rewinds so the chosen packet's Serialize reads ChannelNo from the same position.
            wrapper.Back(1);
            return source.OfType<WorkingModeExtendPacket>().FirstOrDefault(p => p.ChannelNo == channel);
        }

        public bool IsEqualsWith(IPacket packet) {
            throw new NotSupportedException();
        }
        #endregion
    }
}
