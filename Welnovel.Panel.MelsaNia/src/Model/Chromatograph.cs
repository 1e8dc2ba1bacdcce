/*
 * Models the chromatograph as a named device whose properties mirror two packets through one
 * PropertyMapper: a SystemPacket it creates, and an InstrumentInformationPacket handed in by the
 * caller. When either packet raises Updated, PacketUpdated copies that packet's fields into the
 * properties, and their setters raise change notifications. On the way out, TransferConfig and
 * TransferMode copy the properties back into the system packet and yield it. The instrument
 * information therefore flows only from packet to properties in this class. Dispose detaches from
 * both packets.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia.Model
{
    internal class Chromatograph : NotifyPropertyChanged, INamedDevice, IInstrumentUnits
    {
        private readonly InstrumentInformationPacket _instrumentInformation;
        private readonly SystemPacket _systemPacket;
        /// <summary>
        /// Holds a separate set of maps per packet; indexing by the packet object is how
        /// PacketUpdated finds the maps for whichever packet raised the event.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();

        public Chromatograph(Instrument instrument, InstrumentInformationPacket instrumentInformation)
        {
            _instrumentInformation = instrumentInformation;

            _systemPacket = new SystemPacket();
            _systemPacket.Updated += PacketUpdated;
            // Each AddMap pairs a property getter and setter with a packet getter and setter. The
            // unit enum travels as its integer value and is narrowed to a byte in the packet.
            _mapper[_systemPacket].AddMap(() => (int)PressureUnit, i => PressureUnit = (PressureUnits)i, () => _systemPacket.PressureUnit, i => _systemPacket.PressureUnit = (byte)i);
            // PreRun is stored as 1 or 0. Reading back, any packet value above 0 counts as true,
            // so 3 gives true and 0 gives false.
            _mapper[_systemPacket].AddMap(() => (int)(PreRun ? 1 : 0), i => PreRun = i > 0, () => _systemPacket.PreRun, i => _systemPacket.PreRun = (byte)i);

            // This packet comes from the caller and is not listed in Packets, so Dispose removes
            // this handler separately.
            _instrumentInformation.Updated += PacketUpdated;
            _mapper[_instrumentInformation].AddMap(() => FrontDetector, d => FrontDetector = d, () => _instrumentInformation.FrontDetector, d => _instrumentInformation.FrontDetector = d);
            _mapper[_instrumentInformation].AddMap(() => BackDetector, d => BackDetector = d, () => _instrumentInformation.BackDetector, d => _instrumentInformation.BackDetector = d);
            _mapper[_instrumentInformation].AddMap(() => AuxDetector, d => AuxDetector = d, () => _instrumentInformation.AuxDetector, d => _instrumentInformation.AuxDetector = d);
            _mapper[_instrumentInformation].AddMap(() => Inlet1Column, d => Inlet1Column = d, () => _instrumentInformation.Inlet1Column, d => _instrumentInformation.Inlet1Column = d);
            _mapper[_instrumentInformation].AddMap(() => Inlet2Column, d => Inlet2Column = d, () => _instrumentInformation.Inlet2Column, d => _instrumentInformation.Inlet2Column = d);
            _mapper[_instrumentInformation].AddMap(() => Inlet3Column, d => Inlet3Column = d, () => _instrumentInformation.Inlet3Column, d => _instrumentInformation.Inlet3Column = d);
            // The count is narrowed to a byte on the way to the packet; in the default unchecked
            // context 256 becomes 0 and 300 becomes 44.
            _mapper[_instrumentInformation].AddMap(() => ValveQuantity, d => ValveQuantity = d, () => _instrumentInformation.ValveQuantity, d => _instrumentInformation.ValveQuantity = (byte)d);
            _mapper[_instrumentInformation].AddMap(() => AuxEpcQuantity, d => AuxEpcQuantity = d, () => _instrumentInformation.AuxEpcQuantity, d => _instrumentInformation.AuxEpcQuantity = (byte)d);
            _mapper[_instrumentInformation].AddMap(() => Autosampler1, d => Autosampler1 = d, () => _instrumentInformation.Autosampler1, d => _instrumentInformation.Autosampler1 = d);
            _mapper[_instrumentInformation].AddMap(() => Autosampler2, d => Autosampler2 = d, () => _instrumentInformation.Autosampler2, d => _instrumentInformation.Autosampler2 = d);

            FlatParams = new FlatParams(this, instrument);
        }

        public void Dispose()
        {
            // Packets yields only the system packet, so this covers that one, and the next line
            // covers the instrument information packet.
            Packets.ProcessAll(p => p.Updated -= PacketUpdated);
            _instrumentInformation.Updated -= PacketUpdated;
        }

        private void PacketUpdated(object sender, EventArgs e)
        {
            // The sender must be a packet registered with the mapper; ToOwner copies its mapped
            // fields into the properties.
            _mapper[sender].ToOwner();
        }

        public IEnumerable<IPacket> Packets
        {
            get { yield return _systemPacket; }
        }

        public FlatParams FlatParams { get; private set; }

        public IEnumerable<IDevicePart> DeviceParts { get; private set; }

        public bool IsReady
        {
            get { return true; }
        }

        public IEnumerable<IPacket> TransferConfig()
        {
            // Because this is an iterator, the copy from properties into the packet runs only when
            // the caller starts enumerating, not when the method is called.
            _mapper[_systemPacket].ToMember();
            yield return _systemPacket;
        }

        public IEnumerable<IPacket> TransferMode()
        {
            // Sends the same packet as TransferConfig, refreshed the same way.
            _mapper[_systemPacket].ToMember();
            yield return _systemPacket;
        }

        public string Id
        {
            get { return "C"; }
        }

        public int Number
        {
            get { return 1; }
        }

        public event Action<PressureUnits> PressureUnitsUpdated;

        protected virtual void RaisePressureUnitsUpdated()
        {
            // Copies the delegate to a local before the null check, so a handler removed between
            // the check and the call cannot cause a null invocation.
            var handler = PressureUnitsUpdated;
            if (handler != null) handler(PressureUnit);
        }

        public const string PressureUnitPropertyName = "PressureUnit";
        private PressureUnits _pressureUnit;

        [AssignedParameter]
        public PressureUnits PressureUnit
        {
            get { return _pressureUnit; }
            set
            {
                // Also names Pressure, so bindings to the derived text refresh when the unit
                // changes.
                SetProperty(ref _pressureUnit, value, PressureUnitPropertyName, "Pressure");
                // Raised after every assignment, whether or not the value changed, including
                // assignments made by the mapper when the system packet updates.
                RaisePressureUnitsUpdated();
            }
        }
        
        public string Pressure
        {
            // The text is the enum member name, or the number if the value has no named member.
            get { return PressureUnit.ToString(); }
        }

        public const string PreRunPropertyName = "PreRun";
        private bool _preRun;

        /// <summary>
        /// Like PressureUnit, PreRun is mapped to the system packet and so goes out with
        /// TransferConfig and TransferMode.
        /// </summary>
        [AssignedParameter]
        public bool PreRun
        {
            get { return _preRun; }
            set { SetProperty(ref _preRun, value, PreRunPropertyName); }
        }

        /// <summary>
        /// These plain auto-properties are not mapped to any packet and raise no change
        /// notification.
        /// </summary>
        public string Vacuum { get; set; }
        public int VacuumIndex { get; set; }
        public int PressureIndex { get; set; }

        public string Temperature { get; private set; }
        public int TemperatureIndex { get; set; }

        public const string FrontDetectorPropertyName = "FrontDetector";
        private DetectorType _frontDetector;

        /// <summary>
        /// The detector, column, valve, EPC and autosampler properties are all mapped to the
        /// instrument information packet and are filled from it when that packet updates.
        /// </summary>
        [MeasuredParameter]
        public DetectorType FrontDetector
        {
            get { return _frontDetector; }
            set { SetProperty(ref _frontDetector, value, FrontDetectorPropertyName); }
        }

        public const string BackDetectorPropertyName = "BackDetector";
        private DetectorType _backDetector;

        [MeasuredParameter]
        public DetectorType BackDetector
        {
            get { return _backDetector; }
            set { SetProperty(ref _backDetector, value, BackDetectorPropertyName); }
        }

        public const string AuxDetectorPropertyName = "AuxDetector";
        private DetectorType _auxDetector;

        [MeasuredParameter]
        public DetectorType AuxDetector
        {
            get { return _auxDetector; }
            set { SetProperty(ref _auxDetector, value, AuxDetectorPropertyName); }
        }

        public const string Inlet1ColumnPropertyName = "Inlet1Column";
        private ColumnType _inlet1Column;

        [MeasuredParameter]
        public ColumnType Inlet1Column
        {
            get { return _inlet1Column; }
            set { SetProperty(ref _inlet1Column, value, Inlet1ColumnPropertyName); }
        }

        public const string Inlet2ColumnPropertyName = "Inlet2Column";
        private ColumnType _inlet2Column;

        [MeasuredParameter]
        public ColumnType Inlet2Column
        {
            get { return _inlet2Column; }
            set { SetProperty(ref _inlet2Column, value, Inlet2ColumnPropertyName); }
        }

        public const string ValveQuantityPropertyName = "ValveQuantity";
        private int _valveQuantity;

        /// <summary>
        /// When this property changes, the notification carries the name "ValveQuantity", the
        /// same as the property.
        /// </summary>
        [MeasuredParameter]
        public int ValveQuantity
        {
            get { return _valveQuantity; }
            set { SetProperty(ref _valveQuantity, value, ValveQuantityPropertyName); }
        }

        public const string AuxEpcQuantityPropertyName = "AuxEpcQuantity";
        private int _auxEpcQuantity;

        [MeasuredParameter]
        public int AuxEpcQuantity
        {
            get { return _auxEpcQuantity; }
            set { SetProperty(ref _auxEpcQuantity, value, AuxEpcQuantityPropertyName); }
        }

        public const string Autosampler1PropertyName = "Autosampler1";
        private AutosamplerType _autosampler1;

        [MeasuredParameter]
        public AutosamplerType Autosampler1
        {
            get { return _autosampler1; }
            set { SetProperty(ref _autosampler1, value, Autosampler1PropertyName); }
        }

        public const string Autosampler2PropertyName = "Autosampler2";
        private AutosamplerType _autosampler2;

        [MeasuredParameter]
        public AutosamplerType Autosampler2
        {
            get { return _autosampler2; }
            set { SetProperty(ref _autosampler2, value, Autosampler2PropertyName); }
        }

        public const string Inlet3ColumnPropertyName = "Inlet3Column";
        private ColumnType _inlet3Column;

        /// <summary>
        /// Registered in the constructor alongside the other columns even though it is declared
        /// last here; declaration order has no bearing on the maps.
        /// </summary>
        [MeasuredParameter]
        public ColumnType Inlet3Column
        {
            get { return _inlet3Column; }
            set { SetProperty(ref _inlet3Column, value, Inlet3ColumnPropertyName); }
        }
    }
}
