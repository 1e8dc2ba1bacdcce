/*
 * Holds one calibration position of a Dag3D device: the X, Y, Z and checksum values stored in RAM
 * and in EEPROM, plus the live Z text and its out-of-range flag. UpdateXYZParam and
 * UpdateRealZParam fill these values from incoming frames. Each setter stores the value and raises
 * a change notification for its own name.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASService
{
    public class ServiceXYZParameter : BasePropertyChanged
    {
        public ServiceXYZParameter(PosType posType)
        {
            Type = posType;
        }

        public PosType Type { get; private set; }

        public short RamX
        {
            get { return _ramX; }
            set
            {
                _ramX = value;
                OnPropertyChanged("RamX");
            }
        }
        /// <summary>
        /// Marker for "no value received yet". Every coordinate starts at it, and Reset returns
        /// them to it.
        /// </summary>
        public const short defValue = -32767;
        short _ramX = defValue;

        public short RamY
        {
            get { return _ramY; }
            set
            {
                _ramY = value;
                OnPropertyChanged("RamY");
            }
        }
        short _ramY = defValue;

        public short RamZ
        {
            get { return _ramZ; }
            set
            {
                _ramZ = value;
                OnPropertyChanged("RamZ");
            }
        }
        short _ramZ = defValue;

        public ushort RamCRC
        {
            get { return _ramCrc; }
            set
            {
                _ramCrc = value;
                OnPropertyChanged("RamCRC");
            }
        }
        ushort _ramCrc;

        public short EepX
        {
            get { return _eepX; }
            set
            {
                _eepX = value;
                OnPropertyChanged("EepX");
            }
        }
        short _eepX = defValue;

        public short EepY
        {
            get { return _eepY; }
            set
            {
                _eepY = value;
                OnPropertyChanged("EepY");
            }
        }
        short _eepY = defValue;
        public short EepZ
        {
            get { return _eepZ; }
            set
            {
                _eepZ = value;
                OnPropertyChanged("EepZ");
            }
        }
        short _eepZ = defValue;

        public ushort EepCRC
        {
            get { return _eepCRC; }
            set
            {
                _eepCRC = value;
                OnPropertyChanged("EepCRC");
            }
        }
        ushort _eepCRC;

        public string RealZ
        {
            get { return _realZ; }
            set
            {
                _realZ = value;
                OnPropertyChanged("RealZ");
            }
        }
        string _realZ;
        public bool RealZError
        {
            get { return _realZError; }
            set
            {
                _realZError = value;
                OnPropertyChanged("RealZError");
            }
        }
        bool _realZError;

        /// <summary>
        /// Restores the state of a freshly built instance, except that RealZ becomes an empty
        /// string rather than null. The checksums go to 0 because they have no marker value.
        /// </summary>
        public void Reset()
        {
            RamX = RamY = RamZ = EepX = EepY = EepZ = defValue;
            RamCRC = EepCRC = 0;
            RealZError = false;
            RealZ = string.Empty;
        }
    }
}
