/*
 * Keeps a numbered column's length and diameter in step with the shared config packet, and its
 * other details in instrument settings. The constructor maps Length and Diameter to the packet's
 * first-column fields when number is 1, and to the second-column fields otherwise. A packet
 * Updated event applies those maps through PacketUpdated, and TransferConfig applies them from the
 * column side. Name, Manufacturer, Description and Type have no fields: each reads and writes a
 * settings key built by GetSettingName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
    internal class Column : NotifyPropertyChanged, INamedDevice<byte>, IConfigDevice
    {
        /// <summary>
        /// Used as the device Id and as the prefix of every settings key, so with Number 2 the Name
        /// key is "J2Name".
        /// </summary>
        private const string Id = "J";
        private readonly IInstrument _instrument;
        private readonly PropertyMapper _mapper = new PropertyMapper();
        private int _number;
        private readonly ConfigPacket _configPacket;
        private readonly InstrumentSettings _settings;
        private double _columnLength;
        private double _diameter;
        private readonly List<IPacket<byte>> _packets = new List<IPacket<byte>>();

        public Column(int number, IInstrument instrument, ConfigPacket configPacket, InstrumentSettings settings, Thermostat thermostat)
        {
            Thermostat = thermostat;
            _number = number;
            _instrument = instrument;
            _configPacket = configPacket;
            _settings = settings;
            _configPacket.Updated += PacketUpdated;
            // Any number other than 1, including 0 or 3, follows the second-column fields. The
            // choice is made once here, so changing Number later changes the settings keys but not
            // which packet fields Length and Diameter track.
            if(number == 1)
            {
                // Each map pairs a setter and getter on this column with a setter and getter on
                // one packet field.
                _mapper[_configPacket].AddMap(d => Length = d, () => Length, d => _configPacket.ColumnLength = d, () => _configPacket.ColumnLength);
                _mapper[_configPacket].AddMap(d => Diameter = d, () => Diameter, d => _configPacket.ColumnDiameter = d, () => _configPacket.ColumnDiameter);
            }
            else
            {
                _mapper[_configPacket].AddMap(d => Length = d, () => Length, d => _configPacket.Column2Length = d, () => _configPacket.Column2Length);
                _mapper[_configPacket].AddMap(d => Diameter = d, () => Diameter, d => _configPacket.Column2Diameter = d, () => _configPacket.Column2Diameter);
            }
            FlatParams = new FlatParams<byte>(this, instrument);
        }

        /// <summary>
        /// Removes the only handler this column adds; until then the packet's event keeps this
        /// column reachable.
        /// </summary>
        public void Dispose()
        {
            _configPacket.Updated -= PacketUpdated;
        }

        public Thermostat Thermostat { get; set; }

        /// <summary>
        /// The maps are looked up by the sender object, so this serves only packets registered with
        /// the mapper, here the config packet.
        /// </summary>
        void PacketUpdated(object sender, EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        public IEnumerable<IPacket<byte>> Packets { get { return _packets; } }

        public FlatParams<byte> FlatParams { get; private set; }

        string INamedDevice<byte>.Id => Id;

        public int Number { 
            get
            {
                return _number;
            }
            set
            {
                SetProperty(ref _number, value);
            } 
        }

        [AssignedParameter]
        public double Length
        {
            get
            {
                return _columnLength;
            }
            set
            {
                SetProperty(ref _columnLength, value);
            }
        }

        [AssignedParameter]
        public double Diameter
        {
            get
            {
                return _diameter;
            }
            set
            {
                SetProperty(ref _diameter, value);
            }
        }

        const string NameProperty = "Name";

        [AssignedParameter]
        public string Name
        {
            get
            {
                // Returns null while nothing has been stored under the key.
                return _settings.GetValue(GetSettingName(NameProperty), (string)null);
            }
            set
            {
                // There is no backing field for SetProperty, so the change is raised by name after
                // every write, even when the value is the same.
                _settings.SetValue(GetSettingName(NameProperty), value);
                RaisePropertyChanged(NameProperty);
            }
        }

        const string ManufacturerProperty = "Manufacturer";

        [AssignedParameter]
        public string Manufacturer
        {
            get
            {
                return _settings.GetValue(GetSettingName(ManufacturerProperty), (string)null);
            }
            set
            {
                _settings.SetValue(GetSettingName(ManufacturerProperty), value);
                RaisePropertyChanged(ManufacturerProperty);
            }
        }

        const string DescriptionProperty = "Description";

        [AssignedParameter]
        public string Description
        {
            get
            {
                return _settings.GetValue(GetSettingName(DescriptionProperty), (string)null);
            }
            set
            {
                _settings.SetValue(GetSettingName(DescriptionProperty), value);
                RaisePropertyChanged(DescriptionProperty);
            }
        }

        const string TypeProperty = "Type";
      
        [AssignedParameter]
        public int Type
        {
            get
            {
                // Stored as ColumnType and read back as int; ColumnType.Packed is returned while
                // nothing has been saved.
                return (int)_settings.GetValue(GetSettingName(TypeProperty), ColumnType.Packed);
            }
            set
            {
                // The int is cast to ColumnType without a range check, so any number is stored;
                // listeners get the property change first, then ColumnTypeChanged.
                _settings.SetValue(GetSettingName(TypeProperty), (ColumnType)value);
                RaisePropertyChanged(TypeProperty);
                RaiseColumnTypeChanged();
            }
        }

        public event Action<Column> ColumnTypeChanged;

        protected virtual void RaiseColumnTypeChanged()
        {
            // Copying the delegate first keeps the null check and the call on the same list if a
            // handler is removed between them.
            var handler = ColumnTypeChanged;
            if (handler != null) handler(this);
        }
        
        public void TransferConfig()
        {
            _mapper[_configPacket].ToMember();
        }

        private string GetSettingName(string propertyName)
        {
            // Joins prefix, current number and property name, e.g. "J" + 1 + "Type" gives
            // "J1Type".
            return Id + Number + propertyName;
        }
    }
}
