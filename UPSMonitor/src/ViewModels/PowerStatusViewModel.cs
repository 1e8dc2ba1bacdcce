/*
 * Bindable view model over one PowerInfo instance. Handlers for PowerInfo events store the latest
 * BatteryState and raise PropertyChanged for every derived display property. They also post log
 * text into the LogMessages resource and show tray balloons when a battery connects or
 * disconnects. The display properties compute their values from the stored flag bits and line
 * status on each read, and the settings properties write through to Settings.Instance.
 */
using System;
using System.Windows;
using System.Windows.Input;
using UPSMonitor.Commands;
using UPSMonitor.Models;

namespace UPSMonitor.ViewModels
{
    public class PowerStatusViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private DelegateCommand startPowerMonitor_;
        private DelegateCommand stopPowerMonitor_;
        readonly PowerInfo powerInfo_;
        BatteryState batteryState_;
        public PowerStatusViewModel()
        {
            powerInfo_ = new PowerInfo();
            powerInfo_.UpdateEvent += PowerInfo__UpdateEvent;
            powerInfo_.MessageEvent += _OnMessageEvent;
            powerInfo_.ConnectEvent += PowerInfo__ConnectEvent;
        }

        private void PowerInfo__ConnectEvent(object sender, ConnectEventArgs e)
        {
            // If the NotifyIcon resource is not found, connect changes are not shown.
            var notifyIcon = (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon)Application.Current.TryFindResource("NotifyIcon");
            if (notifyIcon != null)
            {
                if (e.Connect)
                {
                    notifyIcon.ShowBalloonTip(
                        "",
                        String.Format(Properties.Resources.BatteryConnect, e.Name),
                        Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
                }
                else
                {
                    notifyIcon.ShowBalloonTip("", Properties.Resources.BatteryDisconnect, Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Warning);
                }
            }
        }

        private void _OnMessageEvent(object sender, MessageEventArgs e)
        {
            // The log update is posted to the application dispatcher rather than run inline.
            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    var s = (LogMessages)Application.Current.TryFindResource("LogMessages");
                    if (s != null) s.Add(e.Message);
                }));
        }

        private void PowerInfo__UpdateEvent(object sender, UpdateEventArgs e)
        {
            // One update refreshes all seven display properties, including TimeElapsed, which
            // therefore shows the time of the last poll.
            batteryState_ = e.Battery;

            OnPropertyChanged("BatteryName");
            OnPropertyChanged("BatteryLifePercent");
            OnPropertyChanged("BatteryStatus");
            OnPropertyChanged("BatteryChargeStatus");
            OnPropertyChanged("BatteryIsPresent");
            OnPropertyChanged("TimeElapsed");
            OnPropertyChanged("CoolModeStatus");
        }

        public string CoolModeStatus => powerInfo_.CoolModeSender.Message;

        public string TimeElapsed => DateTime.Now.ToString("T");

        /// <summary>
        /// True when the no-system-battery bit 0x80 is clear, the bit PowerInfo sets when no reply
        /// was parsed.
        /// </summary>
        public bool BatteryIsPresent => ((batteryState_.flag & 0x80) != 0x80);

        public string BatteryName => batteryState_.name;

        public uint BatteryLifePercent => batteryState_.life;

        public string BatteryStatus
        {
            get
            {
                string s = "???Unknown state??? No service connection";
                if (batteryState_.line == ACLineStatus.Online)
                    s = Properties.Resources.BatteryStatus_Online;
                else if (batteryState_.line == ACLineStatus.Offline)
                    s = Properties.Resources.BatteryStatus_Offline;

                // A life of uint.MaxValue, used when no reply was parsed, fails the 100 limit, so
                // no percentage is appended.
                if ((s.Length > 0) && (batteryState_.life <= 100))
                    s += $" {batteryState_.life}%";

                // Example: Online, life 85 and flag 0x08 give the online text, then " 85%", then
                // ", " and the charge text.
                if ((batteryState_.flag & 0x08) == 0x08)
                {
                    s += ", ";
                    s += Properties.Resources.BatteryStatus_Charge;
                }
                return s;
            }
        }

        public BatteryChargeStatus BatteryChargeStatus
        {
            get
            {
                // Bits are tested in order, so the first set bit wins; for example, flag 0x03
                // reports High.
                if ((batteryState_.flag & 0x01) == 0x01)
                    return BatteryChargeStatus.High;
                if ((batteryState_.flag & 0x02) == 0x02)
                    return BatteryChargeStatus.Low;
                if ((batteryState_.flag & 0x04) == 0x04)
                    return BatteryChargeStatus.Critical;
                return BatteryChargeStatus.Unknown;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // see https://msdn.microsoft.com/en-us/library/vstudio/ms229614(v=vs.100).aspx
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public int DelaySeconds
        {
            get => Settings.Instance.DelaySeconds;
            set
            {
                // No restart is needed, because CoolModeSender reads the delay on every tick.
                Settings.Instance.DelaySeconds = value;
                OnPropertyChanged("DelaySeconds");
            }
        }

        public int QueryUpsStatusTimeout
        {
            get => Settings.Instance.QueryUpsStatusTimeout;
            set
            {
                Settings.Instance.QueryUpsStatusTimeout = value;
                OnPropertyChanged("QueryUpsStatusTimeout");
                // The restart applies the new poll interval. Both calls return before their socket
                // work ends, so the new connection opens without waiting for the close.
                powerInfo_.Stop();
                powerInfo_.Start();
            }
        }

        /// <summary>
        /// Created on first access and cached; it can always execute.
        /// </summary>
        public ICommand StartPowerMonitor => startPowerMonitor_ ??
            (startPowerMonitor_ = new DelegateCommand(() =>
            {
                powerInfo_.Start();
            }, () =>
            {
                return true;
            }));

        public ICommand StopPowerMonitor => stopPowerMonitor_ ??
            (stopPowerMonitor_ = new DelegateCommand(() =>
            {
                powerInfo_.Stop();
            }, () =>
            {
                return true;
            }));
    }
}
