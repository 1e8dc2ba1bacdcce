/*
 * Keeps an MXIO connection alive. Open starts a background guardian thread, and every 1.5 s that
 * thread reconnects whenever the handle is zero or the last result is nonzero. After each
 * successful connect it runs the subclass's OnConnected and then raises Connected. Close stops the
 * loop and drops the handle. Changing Ip or Password runs Close and then Open, so a later pass
 * connects with the new values. IsConnected is derived from the shared handle array and
 * LastResult, which Connect and Close both write.
 */
using System;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.AnalogTransmitter.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.AnalogTransmitter.Connection
{
    public abstract class MxioConnection : NotifyPropertyChanged, IConnection
    {
        /// <summary>
        /// One-element array because the connect call writes the new handle into element 0.
        /// ConnectionHandle reads that element and Close resets it to 0.
        /// </summary>
        private readonly int[] _connectionHandles = new int[1];

        /// <summary>
        /// Loop flag for GuardConnection: Open sets it, Close clears it, and the guardian exits
        /// after its current sleep.
        /// </summary>
        private bool _isConnectionActual;
        private Thread _guardianThread;
        private System.Net.IPAddress _ip;
        /// <summary>
        /// State the guardian last reported, so PropertyChanged for IsConnected fires only when
        /// that state changes.
        /// </summary>
        private bool _lastConnected;
        private readonly object _sync = new object();
        private string _password = string.Empty;
        protected abstract void OnConnected();

        [XmlIgnore]
        public System.Net.IPAddress Ip
        {
            get { return _ip; }
            set
            {
                // Assigning the same address does nothing. A different one restarts the connection
                // through Close and Open.
                if (Equals(_ip, value)) return;
                _ip = value;
                RaisePropertyChanged("Ip", "IpAddressAsString");
                Close();
                Open();
            }
        }

        [XmlElement(ElementName = "Ip")]
// ReSharper disable once InconsistentNaming
        public string IpAddressAsString
        {
            get { return Ip == null ? null : Ip.ToString(); }
            set
            {
// ReSharper disable once InconsistentNaming
                System.Net.IPAddress _t;
                // Empty or unparseable text sets Ip to null. That closes the connection, and
                // afterwards Connect returns without dialing.
                Ip = !string.IsNullOrEmpty(value) && System.Net.IPAddress.TryParse(value, out _t) ? _t : null;
            }
        }

        /// <summary>
        /// Modbus/TCP port of the module, 502 unless set otherwise (a module stand-in on loopback).
        /// </summary>
        [XmlIgnore]
        public ushort Port { get; set; } = 502;

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value) return;
                _password = value;
                RaisePropertyChanged("Password");
                Close();
                Open();
            }
        }

        public bool IsConnected
        {
            get
            {
                // Needs both a nonzero handle and a LastResult of 0, which this class treats as
                // success.
                return ConnectionHandle != 0 && LastResult == 0;

            }
        }
        public bool Open()
        {
            _isConnectionActual = true;
            // If a guardian is still alive, for example sleeping just after Close, it keeps
            // looping because the flag is true again, and no second thread starts.
            if (_guardianThread != null && _guardianThread.IsAlive) return false;
            _guardianThread = Welnovel.Panel.Common.Primitives.Helpers.PanelThreadHelper.StartThread(GuardConnection, "", true, ApartmentState.Unknown);
            return true;
        }

        private void GuardConnection()
        {
            while (_isConnectionActual)
            {
                try
                {
                    // Sampled before Connect, so a reconnect made in this pass is reported on the
                    // next one. Pass 1 sees false and connects. Pass 2, 1500 ms later, sees true
                    // and raises IsConnected.
                    bool wasConnected = IsConnected;
                    if (!wasConnected) Connect();
                    if (_lastConnected != wasConnected)
                    {
                        RaisePropertyChanged("IsConnected");
                        _lastConnected = wasConnected;
                    }                    
                }
                catch (Exception exception)
                {
                    EventsLogger.Error(this, exception, "{3FAC9B9F-D9F1-42B5-A1FA-383A7F63E871}");
                }
                Thread.Sleep(1500);
            }
        }
        private void Connect()
        {
            try
            {
                // Drops any stale handle before dialing again.
                if (ConnectionHandle != 0) MOXA_CSharp_MXIO.MXIO_CS.MXEIO_Disconnect(ConnectionHandle);
                if (Ip == null) return;
                byte[] byteIP = Encoding.UTF8.GetBytes(Ip.ToString());
                // Port (502) with a 1000 ms timeout; the address and password go in as UTF-8 bytes.
                LastResult = MOXA_CSharp_MXIO.MXIO_CS.MXEIO_E1K_Connect(byteIP, Port, 1000, _connectionHandles, Encoding.UTF8.GetBytes(Password));

                // OnConnected runs before Connected, so subclass setup is finished by the time
                // handlers get the event.
                if (IsConnected)
                {
                    OnConnected();
                    RaiseConnected();
                }
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{AD023E73-10EC-4A3C-BEB1-4BEF495A404D}");
            }
        }

        protected int LastResult { get; set; }

        public void Close()
        {
            try
            {
                _isConnectionActual = false;
                LastResult = MOXA_CSharp_MXIO.MXIO_CS.MXEIO_Disconnect(ConnectionHandle);
                // Zeroing the handle makes IsConnected false at once, whatever the disconnect call
                // returned.
                _connectionHandles[0] = 0;
                RaisePropertyChanged("IsConnected");
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{6D405AA2-5054-4825-BDD5-875F8D6A576C}");
            }
        }

        #region Events

        public event EventHandler Connected;

        protected void RaiseConnected()
        {
            // Local copy, so a handler removed on another thread between the check and the call
            // cannot leave a null delegate.
            EventHandler handler = Connected;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion Events


        protected int ConnectionHandle
        {
            get { return _connectionHandles[0]; } // return last in-use connection
        }
    }
}
