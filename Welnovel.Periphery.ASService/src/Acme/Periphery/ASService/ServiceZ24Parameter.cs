/*
 * Holds one Dag24 position: its RAM and EEPROM Z values, filled by UpdateZ24Param, and the live Z
 * text with its out-of-range flag, filled by UpdateRealZ24Param.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASService
{
    public class ServiceZ24Parameter : BasePropertyChanged
    {
        public ServiceZ24Parameter(Pos24Type id)
        {
            Type = id;
        }

        public Pos24Type Type { get; private set; }
        /// <summary>
        /// Marker for "no value received yet". Both Ram and Eeprom start at it, and Reset returns
        /// them to it.
        /// </summary>
        public const short defValue = -32767;
        private short _ram = defValue;

        public short Ram
        {
            get { return _ram; }
            set { SetProperty(ref _ram, value, "Ram"); }
        }
        public short Eeprom
        {
            get { return _eeprom; }
            set { SetProperty(ref _eeprom, value, "Eeprom"); }
        }
        private short _eeprom = defValue;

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
        /// Returns both stored values to the marker. It also clears the live reading to an empty
        /// string and turns the error flag off.
        /// </summary>
        public void Reset()
        {
            Ram = Eeprom = defValue;
            RealZError = false;
            RealZ = string.Empty;
        }
    }
}
