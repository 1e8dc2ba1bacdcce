/*
 * Collects the firmware versions, serial numbers and device type reported by the instrument, and
 * exposes them as measured parameters. Each VersionsPacket1 update carries one module index and
 * one text, and PacketUpdated routes that text to the matching property. The serial, the center
 * version and the model text are also passed to setter delegates supplied by the caller. Texts for
 * indexes without a case are kept in a dictionary keyed by index and prefix. Any update from the
 * identify packet sets DeviceType from its first code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2.Model
{
    [DeviceAlias(Alias = "Versions")]
    class Versions : NotifyPropertyChanged, IDevice<byte>
    {
        private readonly VersionsPacket1 _versionsPacket;
        private readonly IdentifyPacket _identifyPacket;
        /// <summary>
        /// Keyed by "0X", the two-digit hex index, a space and the text before the version. A
        /// repeated index with the same prefix overwrites its entry.
        /// </summary>
        private readonly Dictionary<string, string> _unknownDevices = new Dictionary<string, string>();

        private readonly Action<string> _serialSetter;
        private readonly Action<string> _modelSetter;
        private readonly Action<string> _centrSetter;

        public Versions(IInstrument instrument, VersionsPacket1 versionsPacket, 
            Action<string> serialSetter, Action<string> modelSetter, Action<string> centrSetter,
            IdentifyPacket identifyPacket)
        {
            _serialSetter = serialSetter;
            _modelSetter = modelSetter;
            _centrSetter = centrSetter;

            _versionsPacket = versionsPacket;
            _versionsPacket.Updated += PacketUpdated;

            _identifyPacket = identifyPacket;
            _identifyPacket.Updated += PacketUpdated;

            // The predicate passed here returns true for every entry it is given.
            FlatParams = new FlatParams<byte>(this, instrument, info => true);
        }


        private void PacketUpdated(object sender, EventArgs e)
        {
            // Any sender other than the versions packet is handled as an identify update.
            if (sender == _versionsPacket)
            {
                switch (_versionsPacket.Index)
                {
                    case ModuleIndex.CentrModule:
                        // Only the part from the first 'v' onward is kept, so a text without a 'v'
                        // leaves Center empty.
                        var centr = GetVersion(_versionsPacket.Version);
                        Center = centr.Value;
                        break;
                    case ModuleIndex.CentrCompilationDate:
                        CentrCompilationDate = _versionsPacket.Version;
                        break;

                    case ModuleIndex.LoaderModule:
                        LoaderVersion = GetVersion(_versionsPacket.Version).Value;
                        break;

                    case ModuleIndex.SerialNumber:
                        // Every '#' and space is removed first. _serialSetter then gets the stored
                        // property, so it also sees the value after CorrectSerial.
                        Serial = _versionsPacket.Version.Replace("#", "").Replace(" ", "");
                        _serialSetter.Invoke(Serial);
                        break;

                    case ModuleIndex.AmplifierModuleSerialNumber:
                        AmpAddress = _versionsPacket.Version;
                        break;
                    case ModuleIndex.TemperatureModule:
                        TemperatureModule = GetVersion(_versionsPacket.Version).Value;
                        break;
                    case ModuleIndex.GasModule:
                        GasModule = GetVersion(_versionsPacket.Version).Value;
                        break;
                    case ModuleIndex.KeyboardModule:
                        Keyboard = GetVersion(_versionsPacket.Version).Value;
                        break;
                    default:
                        var unknownDevice = GetVersion(_versionsPacket.Version);
                        // Entries are recorded only when the text contains a 'v'. For example,
                        // index 0x1A with text "MOD v2" is stored under key "0X1A MOD " with value
                        // "v2".
                        if (!string.IsNullOrEmpty(unknownDevice.Value))
                            _unknownDevices[string.Format("0X{0} {1}", _versionsPacket.Index.ToString("X2"), unknownDevice.Key)]
                                = unknownDevice.Value;
                        break;
                }
            }
            else
            {
                // Only the first code decides the type. It is cast straight to Pm2DeviceType, and
                // its converter text is passed to the model setter.
                DeviceType = (Pm2DeviceType) _identifyPacket.Codes[0];
                _modelSetter.Invoke(TypeDescriptor.GetConverter(typeof(Pm2DeviceType))
                    .ConvertToString(DeviceType));
            }
            
        }

        /// <summary>
        /// Splits the text at its first 'v': the key is the text before it, and the value is the
        /// text from the 'v' to the end. NUL characters are removed from both. Example: "ABC
        /// v1.2\0" gives key "ABC " and value "v1.2". A text without any 'v' gives two empty
        /// strings.
        /// </summary>
        private KeyValuePair<string,string> GetVersion(string source)
        {
            var myString = new string(source.SkipWhile(c => c != 'v').ToArray());
            if (string.IsNullOrEmpty(myString))
                return new KeyValuePair<string, string>(string.Empty, string.Empty);
            return new KeyValuePair<string, string>(source.Replace(myString, "").Replace("\0", ""),
                myString.Replace("\0", ""));
        }



       


        #region Version properties

        [MeasuredParameter]
        public string Center
        {
            get { return _center; }
            set
            {
                // The centr setter is called only when SetProperty returns true, and it receives
                // the same corrected text.
                if (SetProperty(ref _center, SerialCorrector.CorrectSerial(value), "Center"))
                    _centrSetter.Invoke(SerialCorrector.CorrectSerial(value));
            }
        }

        [MeasuredParameter]
        public string CentrCompilationDate
        {
            get { return _centrCompilationDate; }
            set
            {
                SetProperty(ref _centrCompilationDate, SerialCorrector.CorrectSerial(value), "CentrCompilationDate");
            }
        }

        [MeasuredParameter]
        public string LoaderVersion
        {
            get
            {
                return _loaderVersion;
            }
            set
            {
                SetProperty(ref _loaderVersion, SerialCorrector.CorrectSerial(value), "LoaderVersion");
            }
        }

        [MeasuredParameter]
        public string Serial
        {
            get { return _serial; }
            set
            {
                SetProperty(ref _serial, SerialCorrector.CorrectSerial(value), "Serial");
            }
        }

        [MeasuredParameter]
        public string AmpAddress
        {
            get
            {
                return _ampAddress;
            }
            set
            {
                SetProperty(ref _ampAddress, SerialCorrector.CorrectSerial(value), "AmpAddress");
            }
        }

        [MeasuredParameter]
        public string GasModule
        {
            get { return _gasModule; }
            set
            {
                SetProperty(ref _gasModule, SerialCorrector.CorrectSerial(value), "GasModule");
            }
        }

        [MeasuredParameter]
        public string TemperatureModule
        {
            get { return _temperatureModule; }
            set
            {
                SetProperty(ref _temperatureModule, SerialCorrector.CorrectSerial(value), "TemperatureModule");
            }
        }

        [MeasuredParameter]
        public string Keyboard
        {
            get { return _keyboard; }
            set
            {
                SetProperty(ref _keyboard, SerialCorrector.CorrectSerial(value), "Keyboard");
            }
        }

        [MeasuredParameter]
        public Pm2DeviceType DeviceType
        {
            get { return _deviceType; }
            set
            {
                SetProperty(ref _deviceType, value, "DeviceType");
            }
        }
       
        private string _center;
        private string _centrCompilationDate;
        private string _loaderVersion;
        private string _serial;
        private string _ampAddress;
        private string _gasModule;
        private string _temperatureModule;
        private string _keyboard;
        private Pm2DeviceType _deviceType;


        /// <summary>
        /// Returns the dictionary itself rather than a copy, so entries added later appear on the
        /// next enumeration.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> Unknowns { get { return _unknownDevices; } }

        #endregion

        #region overrides of Device
        /// <summary>
        /// Lists only the identify packet. The versions packet is handled on update but is not
        /// returned here.
        /// </summary>
        public IEnumerable<IPacket<byte>> Packets
        {
            get
            {
                return new IPacket<byte>[]
                           {
                               _identifyPacket
                           };
            }
        }

        public FlatParams<byte> FlatParams { get; private set; }


        #endregion


        /// <summary>
        /// Implemented explicitly, so it can be called only through the interface. It detaches both
        /// packet handlers.
        /// </summary>
        void IDisposable.Dispose()
        {
            _versionsPacket.Updated -= PacketUpdated;
            _identifyPacket.Updated -= PacketUpdated;
        }
    }
}
