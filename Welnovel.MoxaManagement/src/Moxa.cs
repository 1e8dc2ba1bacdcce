/*
 * Represents one networked serial device and drives its configuration through MoxaProcessor. Init
 * copies addresses, hardware id and MAC from a DsInfo into change-notifying properties and
 * attaches a native handle, which later calls use. SetSettings and SetOperationMode log in, write,
 * save and restart, then detach and search for the device at its current address to re-run Init
 * with fresh data. _handle and _isAttached are the shared state: methods guarded by _isAttached
 * return false once the handle is detached.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using Welnovel.MoxaManagement.Helpers;
using Welnovel.RouteHelper;

namespace Welnovel.MoxaManagement
{
    /// <summary>
    /// Result codes of the native library; MoxaProcessor casts raw int results to this type, so
    /// unlisted codes survive as plain numbers.
    /// </summary>
    internal enum MoxaError
    {
        /// <summary>
        /// Function Successed
        /// </summary>
        DscOk = 1,

        /// <summary>
        /// Funtion Failed, may be caused by program error or the device failed to
        /// response.
        /// </summary>
        DscFail = -1,

        /// <summary>
        /// State of NECI  API becomes out-of-date, DSHandle should be dettached and
        /// atteched again.
        /// </summary>
        DscTout = -2,

        /// <summary>
        /// NECI  failed to create new socket, decrease the number of atteched module.
        /// </summary>
        DscSocket = -3,

        /// <summary>
        /// User stopped searching function by return USER_BREAK.
        /// </summary>
        DscUserBreak = -4,

        /// <summary>
        /// Invalid passing parameter
        /// </summary>
        DscParam = -5,

        DscFopenFail = -6,

        /// <summary>
        /// Firmware image size is too large to the flash memory of this device
        /// </summary>
        DscFlashLen = -7,

        /// <summary>
        /// Firmware image is bad firmware, should re-compress the file and re-try.
        /// </summary>
        DscFirmFormat = -9,

        /// <summary>
        /// Function code is not 0~255
        /// </summary>
        DscMaxLimit = -10,

        /// <summary>
        /// System resources are not enough to alloc new memory
        /// </summary>
        DscMemAlloc = -11,

        /// <summary>
        /// NECI  is not logged in, should Login() then try again.
        /// </summary>
        DscNotLogin = -12
    }

    /// <summary>
    /// Values are sent to the device as ints and cast back on read. Several names share a value, so
    /// a value read back may show as either alias.
    /// </summary>
    public enum OperationMode
    {
        DrvMode = 2,
        Rfc2217Mode = 20,
        TcpsvrMode = 10,
        TcpcliMode = 13,
        UdpMode = 14,
        // names callers use: Real COM is the driver mode, TCP client is TcpcliMode; Systemonly/Idle is NPort's disabled port mode (0)
        RealCom = DrvMode,
        TcpClient = TcpcliMode,
        Systemonly = 0,
        Idle = Systemonly
    } ;

    public class Moxa : NotifyPropertyChanged, IDisposable
    {
        public string NamePropertyName = "Name";
        private DsInfo _info;
        private int _handle;
        private bool _isAttached;
        private const string Password = "";
        private IPAddress _ipAddress;

        private IPAddress _hostIpAddress;
        private string _macAddress;
        private MoxaType _moxaType;
        private OperationMode _operationMode;

        private string _name;

        public Moxa(DsInfo info)
        {
            Init(info);
        }

        /// <summary>
        /// Also rebuilds the instance after a restart, so it overwrites each field it sets and
        /// raises change events for those that differ.
        /// </summary>
        private void Init(DsInfo info)
        {
            _info = info;
            IpAddress = new IPAddress(info.RealIpAddr);
            HostIpAddress = new IPAddress(info.HostIpAddr);
            // A hardware id with no matching MoxaType member is kept as its numeric value.
            MoxaType = (MoxaType)info.Hwid;
            // Each MAC byte becomes two lowercase hex digits with no separator, so bytes 0x0A,
            // 0x1B give "0a1b".
            MacAddress = string.Join("", info.Mac.Select(b => b.ToString("x2")));
            // An attach failure is not thrown; it only leaves _isAttached false, and the timeout
            // below is set only for an attached handle.
            _isAttached = MoxaProcessor.Attach(info, out _handle) == MoxaError.DscOk;
            if (!_isAttached)
                return;
            MoxaProcessor.SetTimeOut(_handle, 500);
        }

        public int Handle
        {
            get { return _handle; }
        }

        internal DsInfo Info
        {
            get { return _info; }
        }

        public IPAddress IpAddress
        {
            get { return _ipAddress; }
            private set { SetProperty(ref _ipAddress, value, "IpAddress"); }
        }

        public IPAddress HostIpAddress
        {
            get { return _hostIpAddress; }
            set { SetProperty(ref _hostIpAddress, value, "HostIpAddress"); }
        }

        public string MacAddress
        {
            get { return _macAddress; }
            private set { SetProperty(ref _macAddress, value, "MacAddress"); }
        }

        public MoxaType MoxaType
        {
            get { return _moxaType; }
            private set { SetProperty(ref _moxaType, value, "MoxaType"); }
        }

        public OperationMode OperationMode
        {
            get { return _operationMode; }
            private set { SetProperty(ref _operationMode, value, "OperationMode"); }
        }

        /// <summary>
        /// Read from the device on each access rather than stored; an empty string means the native
        /// call did not succeed.
        /// </summary>
        public string Name
        {
            get { return MoxaProcessor.GetName(_handle); }
        }

        public void Dispose()
        {
            if (_isAttached)
                MoxaProcessor.Detach(_handle);
        }

        /// <summary>
        /// Returns true only if each native step succeeds and the device is found again at
        /// newAddress after the restart. It configures port 1. Failures before the save return at
        /// once, while a failed save logs out but keeps the handle attached.
        /// </summary>
        public bool SetSettings(IPAddress newAddress, OperationMode operationMode)
        {
            if (!_isAttached)
                return false;
            if (!CheckRoute())
                return false;
            if (MoxaProcessor.Login(_handle, Password) != MoxaError.DscOk)
                return false;
            if (MoxaProcessor.SetIpAddress(_handle, newAddress) != MoxaError.DscOk)
                return false;
            if (MoxaProcessor.SetOperationMode(_handle, 1, operationMode) != MoxaError.DscOk)
                return false;
            if (MoxaProcessor.SaveAndRestart(_handle) == MoxaError.DscOk)
            {
                // IpAddress must hold the new address before the search below, which looks the
                // device up by it.
                IpAddress = newAddress;
                OperationMode = operationMode;
                MoxaProcessor.LogOut(_handle);
                MoxaProcessor.Detach(_handle);
                _isAttached = false;
                // The device has just restarted. If Search reports nothing, the instance stays
                // detached and later SetSettings and SetOperationMode calls return false.
                var m = MoxaProcessor.Search(IpAddress);
                if (m == null)
                    return false;
                // Re-attaches this instance with the fresh DsInfo, obtaining a new handle.
                Init(m.Info);
                return true;
            }
            MoxaProcessor.LogOut(_handle);
            return false;
        }

        /// <summary>
        /// Same sequence as SetSettings without the IP write; the device is looked up again at the
        /// unchanged IpAddress.
        /// </summary>
        public bool SetOperationMode(OperationMode operationMode)
        {
            if (!_isAttached)
                return false;
            if (!CheckRoute())
                return false;
            if (MoxaProcessor.Login(_handle, Password) != MoxaError.DscOk)
                return false;
            if (MoxaProcessor.SetOperationMode(_handle, 1, operationMode) != MoxaError.DscOk)
                return false;
            if (MoxaProcessor.SaveAndRestart(_handle) == MoxaError.DscOk)
            {
                OperationMode = operationMode;
                MoxaProcessor.LogOut(_handle);
                MoxaProcessor.Detach(_handle);
                _isAttached = false;
                var m = MoxaProcessor.Search(IpAddress);
                if (m == null)
                    return false;
                Init(m.Info);
                return true;
            }
            MoxaProcessor.LogOut(_handle);
            return false;
        }

        /// <summary>
        /// The result code is not checked, so a failed read still returns a mode value.
        /// </summary>
        public OperationMode GetOperationMode()
        {
            OperationMode mode;
            MoxaProcessor.GetOperationMode(_handle, 1, out mode);
            return mode;
        }

        /// <summary>
        /// Reads port 1's TCP server settings and returns 4001 when listen_port is 0.
        /// </summary>
        public int GetOperationPort()
        {
            Tcpsvrinfo info;
            MoxaProcessor.GetOperationPort(_handle, 1, out info);
            return info.listen_port == 0 ? 4001 : info.listen_port;
        }

        public IfConfigInfo GetConfig()
        {
            IfConfigInfo info;
            MoxaProcessor.GetConfigInfo(_handle, out info);
            return info;
        }

        /// <summary>
        /// Unlike SetSettings, it neither detaches nor searches again after the restart, so the
        /// handle is kept as is.
        /// </summary>
        public bool Restart()
        {
            if (MoxaProcessor.Login(_handle, Password) != MoxaError.DscOk)
                return false;
            return MoxaProcessor.SaveAndRestart(_handle) == MoxaError.DscOk;
        }

        /// <summary>
        /// Makes sure a route exists, then hands the address text to Process.Start; true means a
        /// Process object came back.
        /// </summary>
        public bool RunWebInterface()
        {
            if (!CheckRoute())
                return false;
            return System.Diagnostics.Process.Start(@"http:\\" + IpAddress) != null;
        }

        /// <summary>
        /// Adds a route only when Route reports IpAddress unreachable, passing HostIpAddress and
        /// isPermanentRoute, and returns Route.Add's result. A reachable address gives true with no
        /// change.
        /// </summary>
        public bool CheckRoute(bool isPermanentRoute = false)
        {
            if (Route.IsNetworkUnreachable(IpAddress))
                return Route.Add(IpAddress, HostIpAddress, isPermanentRoute);
            return true;
        }
    }
}
