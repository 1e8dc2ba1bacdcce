/*
 * Keeps one column's setup values as change-notifying properties and pairs each property with a
 * field in one of two device packets through a shared mapper. The constructor stamps both packets
 * with the column number, registers the property-to-packet maps and subscribes to each packet's
 * Updated event. When a packet reports an update, its maps are run toward this object.
 * TransferConfig runs the maps the other way before handing both packets out, and Dispose removes
 * the event subscriptions.
 */
using System;
using System.Collections.Generic;

using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;


namespace Welnovel.Panel.MelsaNia.Model
{
    internal class Column : NotifyPropertyChanged, INamedDevice, IConfigDevice, IModeDevice
    {
        /// <summary>
        /// Holds one group of maps per packet, indexed by the packet object, so a packet that
        /// raises Updated can be used directly to pick its own maps.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();
        private readonly ColumnTypePacket _columnTypePacket;
        private readonly ColumnConnectngSetupPacket _columnConnectingSetupPacket;

        internal Column(int number, Instrument instrument)
        {
            Number = number;
            FlatParams = new FlatParams(this, instrument, null);
            // The int-to-byte cast keeps only the low byte in the default unchecked context, so
            // column 257 would be sent as 1.
            _columnTypePacket = new ColumnTypePacket { ColumnNumber = (byte)number };
            _columnTypePacket.Updated += PacketUpdated;
            // Each map gives the property getter and setter first, then the packet getter and
            // setter, so values can be copied in either direction.
            _mapper[_columnTypePacket].AddMap(
                () => ColumnGroup,
                i => ColumnGroup = i,
                () => _columnTypePacket.ColumnGroupNo,
                i => _columnTypePacket.ColumnGroupNo = (byte)i);
            _mapper[_columnTypePacket].AddMap(
                () => ColumnFilmThickness,
                i => ColumnFilmThickness = i,
                () => _columnTypePacket.ColumnFilmThickness,
                i => _columnTypePacket.ColumnFilmThickness = i);
            _mapper[_columnTypePacket].AddMap(
                () => ColumnLength,
                i => ColumnLength = i,
                () => _columnTypePacket.ColumnLength,
                i => _columnTypePacket.ColumnLength = i);
            _mapper[_columnTypePacket].AddMap(
                () => ColumnID,
                i => ColumnID = i,
                () => _columnTypePacket.ColumnId,
                i => _columnTypePacket.ColumnId = i);

            _columnConnectingSetupPacket = new ColumnConnectngSetupPacket { Column = (byte)number };
            _columnConnectingSetupPacket.Updated += PacketUpdated;
            _mapper[_columnConnectingSetupPacket].AddMap(
                () => ColumnInlet,
                v => ColumnInlet = v,
                () => _columnConnectingSetupPacket.Inlet,
                v => _columnConnectingSetupPacket.Inlet = v);
            _mapper[_columnConnectingSetupPacket].AddMap(
                () => ColumnDetector,
                v => ColumnDetector = v,
                () => _columnConnectingSetupPacket.Detector,
                v => _columnConnectingSetupPacket.Detector = v);
            _mapper[_columnConnectingSetupPacket].AddMap(
                () => ColumnOutletPressure,
                v => ColumnOutletPressure = v,
                () => _columnConnectingSetupPacket.ColumnOutletPressure,
                v => _columnConnectingSetupPacket.ColumnOutletPressure = v);
        }

        public void Dispose()
        {
            // Goes through the Packets sequence, so it unsubscribes from exactly the two packets
            // the constructor subscribed to.
            Packets.ProcessAll(p => p.Updated -= PacketUpdated);
        }

        private void PacketUpdated(object sender, EventArgs e)
        {
            // The sender is the packet that raised the event, so only that packet's maps are run,
            // toward the owner side.
            _mapper[sender].ToOwner();
        }

        /// <summary>
        /// Yields the connecting-setup packet first and the type packet second.
        /// </summary>
        public IEnumerable<IPacket> Packets
        {
            get
            {
                yield return _columnConnectingSetupPacket;
                yield return _columnTypePacket;
            }
        }

        public FlatParams FlatParams { get; private set; }

        public IEnumerable<IDevicePart> DeviceParts
        {
            // Returns null rather than an empty sequence, so callers must check for null before
            // enumerating.
            get { return null; }
        }
        
        public bool IsReady
        {
            get { return true; }
        }

        /// <summary>
        /// Because this is an iterator, neither ToMember call runs until the caller starts
        /// enumerating, so the packets take the current property values only at that point.
        /// </summary>
        public IEnumerable<IPacket> TransferConfig()
        {
            _mapper[_columnTypePacket].ToMember();
            _mapper[_columnConnectingSetupPacket].ToMember();

            // This yields the type packet before the connecting-setup packet, which is the reverse
            // of the order used by Packets.
            yield return _columnTypePacket;
            yield return _columnConnectingSetupPacket;
        }

        public IEnumerable<IPacket> TransferMode()
        {
            // Like DeviceParts, this gives null rather than an empty sequence when there are no
            // mode packets.
            return null;
        }

        /// <summary>
        /// A fixed identifier shared by every column; the separate Number property tells columns
        /// apart.
        /// </summary>
        public string Id { get { return "J"; } }
        public int Number { get; private set; }

        #region Properties

        public const string ColumnGroupPropertyName = "ColumnGroup";
        private int _columnGroup;
        /// <summary>
        /// All seven properties below follow one pattern: a backing field, and a setter that passes
        /// the matching name constant to SetProperty.
        /// </summary>
        [AssignedParameter]
        public int ColumnGroup
        {
            get { return _columnGroup; }
            set { SetProperty(ref _columnGroup, value, ColumnGroupPropertyName); }
        }

        public const string ColumnFilmThicknessPropertyName = "ColumnFilmThickness";
        private double _columnFilmThickness;
        [AssignedParameter]
        public double ColumnFilmThickness
        {
            get { return _columnFilmThickness; }
            set { SetProperty(ref _columnFilmThickness, value, ColumnFilmThicknessPropertyName); }
        }

        public const string ColumnLengthPropertyName = "ColumnLength";
        private double _columnLength;
        [AssignedParameter]
        public double ColumnLength
        {
            get { return _columnLength; }
            set { SetProperty(ref _columnLength, value, ColumnLengthPropertyName); }
        }

        /// <summary>
        /// The string is "ColumnID", with a capital D, so it matches the property name exactly
        /// rather than the constant's name.
        /// </summary>
        public const string ColumnIdPropertyName = "ColumnID";
        private double _columnId;
        [AssignedParameter]
        public double ColumnID
        {
            get { return _columnId; }
            set { SetProperty(ref _columnId, value, ColumnIdPropertyName); }
        }

        public const string ColumnInletPropertyName = "ColumnInlet";
        private InletPosition _columnInlet;
        [AssignedParameter]
        public InletPosition ColumnInlet
        {
            get { return _columnInlet; }
            set { SetProperty(ref _columnInlet, value, ColumnInletPropertyName); }
        }

        public const string ColumnDetectorPropertyName = "ColumnDetector";
        private DetectorPosition _columnDetector;
        [AssignedParameter]
        public DetectorPosition ColumnDetector
        {
            get { return _columnDetector; }
            set { SetProperty(ref _columnDetector, value, ColumnDetectorPropertyName); }
        }

        public const string ColumnOutletPressurePropertyName = "ColumnOutletPressure";

        /// <summary>
        /// The property has the same name as its type, so inside this class ColumnOutletPressure
        /// can refer to either the type or the property.
        /// </summary>
        private ColumnOutletPressure _columnOutletPressure;
        [AssignedParameter]
        public ColumnOutletPressure ColumnOutletPressure
        {
            get { return _columnOutletPressure; }
            set { SetProperty(ref _columnOutletPressure, value, ColumnOutletPressurePropertyName); }
        }
        #endregion
    }
}
