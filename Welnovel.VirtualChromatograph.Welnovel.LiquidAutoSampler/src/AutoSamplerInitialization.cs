/*
 * Holds three identification values for the device, its type, software version and board version,
 * as int properties that raise PropertyChanged through the shared helper; Serialize moves them
 * through a StreamWrapper as three consecutive AsUInt32 fields in that order.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{

    public class AutoSamplerInitialization : ILasInitialization, INotifyPropertyChanged
    {
        /// <summary>
        /// 设备类型
        /// </summary>
        private int _deviceType;

        /// <summary>
        /// 软件版本
        /// </summary>
        private int _deviceSoftVersion;

        /// <summary>
        /// 板卡版本
        /// </summary>
        private int _deviceBoardVersion;

        /// <summary>
        /// The order is fixed as type, software version, board version; each call gets a getter and
        /// a setter, so incoming values go through the notifying setters.
        /// </summary>
        public void Serialize(StreamWrapper stream)
        {
            stream.AsUInt32(() => DeviceType, val => DeviceType = val);
            stream.AsUInt32(() => DeviceSoftVersion, val => { DeviceSoftVersion = val; });
            stream.AsUInt32(() => DeviceBoardVersion, val => { DeviceBoardVersion = val; });
        }

        /// <summary>
        /// 设备类型
        /// </summary>
        public int DeviceType
        {
            get { return _deviceType; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceType", value, ref _deviceType); }
        }

        /// <summary>
        /// 软件版本
        /// </summary>
        public int DeviceSoftVersion
        {
            get { return _deviceSoftVersion; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceSoftVersion", value, ref _deviceSoftVersion); }
        }

        /// <summary>
        /// 板卡版本
        /// </summary>
        public int DeviceBoardVersion
        {
            get { return _deviceBoardVersion; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceBoardVersion", value, ref _deviceBoardVersion); }
        }

        /// <summary>
        /// Null until subscribed; its current value is passed to the helper on every set.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
