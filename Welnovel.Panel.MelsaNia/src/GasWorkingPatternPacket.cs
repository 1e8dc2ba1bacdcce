/*
 * Reads and writes the gas settings of one gas channel through a Wrapper, using one ordered list
 * of getter and setter pairs for both directions. Serialize handles the channel byte first, then
 * picks one of four layouts (inlet, NAInlet, detector, aux EPC) by that channel. Each layout fills
 * a different subset of the shared observable properties. After a read, one update notification
 * follows once every field is set. SelectPacket peeks the channel byte without consuming it, so a
 * caller can choose the existing instance for that channel before calling Serialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia {
    internal class GasWorkingPatternPacket : PacketBase, IExtraIdPacket {
        public const string GasChannelPropertyName = "GasChannel";
        private GasChannelEx _gasChannel;
        public string GasTypePropertyName = "GasType";
        private MakeupGasType _gasType;
        public const string MakeupGasFlowPropertyName = "MakeupGasFlow";
        private double _makeupGasFlow;
        public const string H2FlowPropertyName = "H2Flow";
        private double _h2Flow;
        public const string AirFlowPropertyName = "AirFlow";
        private double _airFlow;

        public const string GasModePropertyName = "GasMode";
        private GasMode _gasMode;
        public const string UseProgramPropertyName = "UseProgram";
        private bool _useProgram;
        public const string AnalyzeColumnPropertyName = "AnalyzeColumn";
        private double _analyzeColumn;
        public string PreColumnPropertyName = "PreColumn";
        private double _preColumn;

        public string GasSaverPropertyName = "GasSaver";
        private Boolean _gasSaver;
        public string PFSPropertyName = "PFS";
        private Double _pfs;
        public string GasSaverFlowPropertyName = "GasSaverFlow";
        private Double _gasSaverFlow;
        public string GasSaverTimePropertyName = "GasSaverTime";
        private Double _gasSaverTime;
        public string SeptumPurgeFlowPropertyName = "SeptumPurgeFlow";
        private Double _septumPurgeFlow;
        /// <summary>
        /// P and C are fixed for this class; WorkingModeExtendPacket uses the same P with a
        /// different C.
        /// </summary>
        protected override byte P {
            get { return 0x08; }
        }

        protected override byte C {
            get { return 0x20; }
        }

        #region Overrides of PacketBase

        /// <summary>
        /// Assuming one byte per AsByte, two per AsUInt16 and n per Skip(n), every branch covers 11
        /// bytes after the channel byte. The Skip calls pad the shorter layouts to that size.
        /// </summary>
        public override void Serialize(Wrapper wrapper) {
            // This must run before the switch, because on a read GasChannel only holds the decoded
            // channel after this call.
            wrapper.AsByte(() => (byte)GasChannel, b => GasChannel = (GasChannelEx)b);
            switch (GasChannel) {
                case GasChannelEx.InletColumn1:
                case GasChannelEx.InletColumn2:
                case GasChannelEx.InletColumn3: OnSerializeInlet(wrapper); break;

                case GasChannelEx.Detector1:
                case GasChannelEx.Detector2:
                case GasChannelEx.Detector3: OnSerializeDetector(wrapper); break;
                case GasChannelEx.AuxEPC1:
                case GasChannelEx.AuxEPC2:
                case GasChannelEx.AuxEPC3:
                case GasChannelEx.AuxEPC4: OnSerializeAux(wrapper); break;
                case GasChannelEx.NAInletColumn1:
                case GasChannelEx.NAInletColumn2:
                case GasChannelEx.NAInletColumn3: OnSerializeNAInlet(wrapper); break;
                // An unknown channel has already been stored in GasChannel when this throws, and
                // no further bytes are handled.
                default: throw new ArgumentOutOfRangeException();
            }
            // Raised only after reading, so listeners see the whole set of fields at once rather
            // than a partial update.
            if (wrapper is ReaderWrapper) {
                this.RaiseUpdated();
            }
        }

        #endregion

        #region CommmonProperties

        public GasChannelEx GasChannel {
            get { return this._gasChannel; }
            set { SetProperty(ref this._gasChannel, value, () => this.GasChannel); }
        }

        public MakeupGasType GasType {
            get { return this._gasType; }
            set { SetProperty(ref this._gasType, value, () => this.GasType); }
        }

        public double MakeupGasFlow {
            get { return this._makeupGasFlow; }
            set { SetProperty(ref this._makeupGasFlow, value, () => this.MakeupGasFlow); }
        }

        public double H2Flow {
            get { return this._h2Flow; }
            set { SetProperty(ref this._h2Flow, value, () => this.H2Flow); }
        }

        public double AirFlow {
            get { return this._airFlow; }
            set { SetProperty(ref this._airFlow, value, () => this.AirFlow); }
        }
        #endregion

        #region Serialize Inlet

        /// <summary>
        /// Only inlet channels carry the full gas saver group. Flows are scaled by 100 into UInt16,
        /// so a PFS of 12.34 is written as 1234.
        /// </summary>
        private void OnSerializeInlet(Wrapper wrapper) {
            wrapper.AsByte(() => (byte)GasType, b => GasType = (MakeupGasType)b);
            wrapper.AsByte(()=>(byte)GasMode,b=>GasMode=(GasMode)b);
            // Written as 0 or 1; on read, any nonzero byte gives true.
            wrapper.AsByte(() => GasSaver ? 1 : 0, i => GasSaver = i > 0);
            wrapper.AsUInt16(() => PFS * 100, d => PFS = d / 100);
            wrapper.AsUInt16(() => GasSaverFlow * 100, d => GasSaverFlow = d / 100);
            // Uses a factor of 60 rather than 100, so a GasSaverTime of 2.5 is written as 150.
            wrapper.AsUInt16(() => GasSaverTime * 60, obj => GasSaverTime = obj / 60);
            wrapper.AsUInt16(() => SeptumPurgeFlow * 100, d => SeptumPurgeFlow = d / 100);
        }

        public GasMode GasMode {
            get => this._gasMode;
            set => this.SetProperty(ref this._gasMode, value, () => this.GasMode);
        }

        public bool UseProgram {
            get => this._useProgram;
            set => this.SetProperty(ref this._useProgram, value, () => this.UseProgram);
        }

        public double AnalyzeColumn {
            get => this._analyzeColumn;
            set => this.SetProperty(ref this._analyzeColumn, value, () => this.AnalyzeColumn);
        }

        public double PreColumn {
            get => this._preColumn;
            set => this.SetProperty(ref this._preColumn, value, () => this.PreColumn);
        }
        #endregion

        #region SerializeNAInlet

        /// <summary>
        /// Same leading fields as the inlet layout. Skip(1) takes the place of the gas saver byte,
        /// and Skip(6) takes the place of the three trailing UInt16 fields.
        /// </summary>
        private void OnSerializeNAInlet(Wrapper wrapper) {
            wrapper.AsByte(() => (byte)GasType, b => GasType = (MakeupGasType)b);
            wrapper.AsByte(() => (byte)GasMode, b => GasMode = (GasMode)b);
            wrapper.Skip(1);
            wrapper.AsUInt16(() => PFS * 100, d => PFS = d / 100);
            wrapper.Skip(6);
        }
        #endregion

        #region SerializeDetector

        /// <summary>
        /// Detector channels keep GasType and three flows scaled by 100, so an H2Flow of 30.5 is
        /// written as 3050. The two skips pad the layout to the common length.
        /// </summary>
        private void OnSerializeDetector(Wrapper wrapper) {
            wrapper.AsByte(() => (byte)GasType, b => GasType = (MakeupGasType)b);
            wrapper.Skip(2);
            wrapper.AsUInt16(() => MakeupGasFlow * 100, d => MakeupGasFlow = d / 100);
            wrapper.AsUInt16(() => H2Flow * 100, d => H2Flow = d / 100);
            wrapper.AsUInt16(() => AirFlow * 100, d => AirFlow = d / 100);
            wrapper.Skip(2);
        }
        #endregion

        #region SerializeAux

        public bool GasSaver {
            get => this._gasSaver;
            set => this.SetProperty(ref this._gasSaver, value, () => this.GasSaver);
        }

        public double PFS {
            get => this._pfs;
            set => this.SetProperty(ref this._pfs, value, () => this.PFS);
        }

        public double GasSaverFlow {
            get => this._gasSaverFlow;
            set => this.SetProperty(ref this._gasSaverFlow, value, () => this.GasSaverFlow);
        }

        public double GasSaverTime {
            get => this._gasSaverTime;
            set => this.SetProperty(ref this._gasSaverTime, value, () => this.GasSaverTime);
        }

        public double SeptumPurgeFlow {
            get => this._septumPurgeFlow;
            set => this.SetProperty(ref this._septumPurgeFlow, value, () => this.SeptumPurgeFlow);
        }

        /// <summary>
        /// Aux channels pack GasMode and UseProgram into one flag byte, then two column values
        /// scaled by 100.
        /// </summary>
        private void OnSerializeAux(Wrapper wrapper) {
            wrapper.AsByte(() => (byte)GasType, b => GasType = (MakeupGasType)b);
            // The first array entry is true only when GasMode is Flow, the second carries
            // UseProgram, and the remaining six are always false.
            wrapper.AsByte(() => new Boolean[] {
                GasMode == GasMode.Flow,
                UseProgram,
                false, false, false, false, false, false
            }.ToByte(), data => {
                var boolArray = data.ToBoolArray();
                // On read, the first flag maps straight to the GasMode value 1 or 0, so only two
                // modes can come back from an aux channel.
                GasMode = (GasMode)(boolArray[0] ? 1 : 0);
                UseProgram = boolArray[1];
            });
            wrapper.Skip(1);
            wrapper.AsUInt16(() => AnalyzeColumn * 100, d => AnalyzeColumn = d / 100);
            wrapper.AsUInt16(() => PreColumn * 100, d => PreColumn = d / 100);
            wrapper.Skip(4);
        }
        #endregion

        /// <summary>
        /// Reads the next byte as a channel and returns the first packet in source with that
        /// GasChannel, or null if none matches.
        /// </summary>
        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper) {
            var channelEx = GasChannelEx.AuxEPC1;
            wrapper.AsByte(()=>channelEx,channel=>channelEx=channel);
            // Rewinds the peeked byte, so the selected packet's Serialize reads the channel again
            // from the same position.
            wrapper.Back(1);
            return source.OfType<GasWorkingPatternPacket>().FirstOrDefault(s => s.GasChannel == channelEx);
        }

        #region Implementation of IExtraIdPacket

        public bool IsEqualsWith(IPacket packet) {
            throw new NotSupportedException();
        }
        #endregion
    }
}
