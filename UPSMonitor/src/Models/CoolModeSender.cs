/*
 * Delays a power-off notice to other applications and sends a power-on notice when the delay is
 * cancelled. Start resets Counter and starts a one-second dispatcher timer. Each tick compares
 * Counter with Settings.Instance.DelaySeconds, and once the delay is exceeded it broadcasts the
 * registered window message PM2MSG_POWEROFF1 and resets Counter. Cancel acts only while the timer
 * runs: it broadcasts PM2MSG_POWERON1 and stops the timer. Message exposes the countdown text for
 * the UI.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace UPSMonitor.Models
{
    public class CoolModeSender
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint RegisterWindowMessage(string lpProcName);
        [DllImport("user32", SetLastError = true)]
        static extern int BroadcastSystemMessage(MessageBroadcastFlags flags, ref MessageBroadcastRecipients lpInfo, uint Msg, IntPtr wParam, IntPtr lParam);
        private readonly DispatcherTimer _tmr = new DispatcherTimer();

        public CoolModeSender()
        {
            _tmr.Tick += _tmr_Tick;
            _tmr.Interval = new TimeSpan(0, 0, 1);
            Counter = 0;
        }

        /// <summary>
        /// Ticks since Start or since the last power-off broadcast.
        /// </summary>
        public int Counter { get; private set; }

        public void Start()
        {
            // A second Start during the countdown is ignored, so overlapping triggers do not
            // restart the delay.
            if (_tmr.IsEnabled)
                return;
            Counter = 0;
            App.Logger.Info("Start delay timer {0} sec...", Settings.Instance.DelaySeconds);
            _tmr.Start();
        }

        private void _tmr_Tick(object sender, EventArgs e)
        {
            App.Logger.Info("Delay send cool mode timer {0}...", Counter);
            // The post-increment compares the old value. With DelaySeconds 5, ticks see 0 through
            // 6, and the broadcast fires on the seventh tick; the timer keeps running afterwards.
            if (Settings.Instance.DelaySeconds < Counter++)
            {
                App.Logger.Info("Send PM2MSG_POWEROFF1 and stop delay timer...");
                SendMsgBroadcast("PM2MSG_POWEROFF1");
                Counter = 0;
            }
        }

        public void Cancel()
        {
            if (_tmr.IsEnabled)
            {
                App.Logger.Info("Send PM2MSG_POWERON1 and stop delay timer...");
                SendMsgBroadcast("PM2MSG_POWERON1");
                _tmr.Stop();
            }
        }

        [Flags]
        private enum MessageBroadcastFlags : uint
        {
            BSF_QUERY = 0x00000001,
            BSF_IGNORECURRENTTASK = 0x00000002,
            BSF_FLUSHDISK = 0x00000004,
            BSF_NOHANG = 0x00000008,
            BSF_POSTMESSAGE = 0x00000010,
            BSF_FORCEIFHUNG = 0x00000020,
            BSF_NOTIMEOUTIFNOTHUNG = 0x00000040,
            BSF_ALLOWSFW = 0x00000080,
            BSF_SENDNOTIFYMESSAGE = 0x00000100,
            BSF_RETURNHDESK = 0x00000200,
            BSF_LUID = 0x00000400
        }

        [Flags]
        enum MessageBroadcastRecipients : uint
        {
            BSM_ALLCOMPONENTS = 0x00000000,
            BSM_VXDS = 0x00000001,
            BSM_NETDRIVER = 0x00000002,
            BSM_INSTALLABLEDRIVERS = 0x00000004,
            BSM_APPLICATIONS = 0x00000008,
            BSM_ALLDESKTOPS = 0x00000010
        }

        private void SendMsgBroadcast(string msg)
        {
            // RegisterWindowMessage returns the same message id for the same string in every
            // process, which lets receivers recognise the broadcast.
            var code1 = RegisterWindowMessage(msg);
            var code = MessageBroadcastRecipients.BSM_APPLICATIONS;
            // The message goes to applications only and skips this process.
            BroadcastSystemMessage(
                MessageBroadcastFlags.BSF_IGNORECURRENTTASK |
                MessageBroadcastFlags.BSF_SENDNOTIFYMESSAGE,
                ref code, code1, IntPtr.Zero, IntPtr.Zero
                );
        }

        public string Message => _tmr.IsEnabled ? string.Format(Properties.Resources.DelayMsg, Settings.Instance.DelaySeconds, Counter) : string.Empty;
    }
}
