using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Configuration;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Device;
using Welnovel.Panel.Common;
using Welnovel.Panel.InterCom;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.MSD;
using Welnovel.Pm3.Device;
using Xunit;

namespace Welnovel.Panel.Logic.Tests
{
    /// <summary>
    /// Python's SMTP server (Debian's python3, smtpd DebuggingServer) on the port of the test's .config mailSettings,
    /// which the e-mail channel's SmtpClient reads; the server prints each message it gets.
    /// </summary>
    internal sealed class MailServer : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _output = new StringBuilder();

        static MailServer()
        {
            // The process is the test host, whose .config the framework reads; Mono keeps the configuration it read in
            // ConfigurationManager's config system: it is pointed at this test assembly's .config (App.config), which
            // names the mail server as the Panel's .config would.
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The config system is redirected once per process, before the constructor's first
            // GetSection.
            system.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(system, ConfigurationManager.OpenExeConfiguration(typeof(MailServer).Assembly.Location));
        }

        public MailServer()
        {
            // The server listens on the port the SmtpClient reads, so both sides agree.
            var port = ((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).Network.Port;
            // -u leaves Python's output unbuffered, so each printed line reaches
            // OutputDataReceived as it is written. -n keeps smtpd from changing user.
            _process = Process.Start(new ProcessStartInfo("python3", "-u -m smtpd -n -c DebuggingServer 127.0.0.1:" + port)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            _process.OutputDataReceived += (sender, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            // Stderr is read too, so its pipe never fills and blocks the server.
            _process.BeginErrorReadLine();
            // Returns only once the port accepts connections, so no message is sent before the
            // server listens.
            Pm3.WaitFor(() => { try { using (new TcpClient("127.0.0.1", port)) return true; } catch (SocketException) { return false; } }, "mail server listening");
        }

        public string[] Messages
        {
            // Text before the first marker is not a message, hence Skip(1).
            get { lock (_output) return _output.ToString().Split(new[] { "---------- MESSAGE FOLLOWS ----------" }, StringSplitOptions.None).Skip(1).ToArray(); }
        }

        public void Dispose()
        {
            _process.Kill();
            // Waiting for exit frees the port before the next test starts its own server.
            _process.WaitForExit();
        }
    }

    [Collection("ProfileManager")]
    public class MsdNotificationTests
    {
        private readonly ConnectedProfile _connected;

        public MsdNotificationTests(ConnectedProfile connected)
        {
            _connected = connected;
        }

        [Fact]
        public void SchedulersMsdSetupStepMailsItsResultToEachRecipientThroughTheEmailChannel()
        {
            var name = "mail" + Guid.NewGuid().ToString("N");
            // The setup reads auto-tune files from the AutoTunes folder beside the scheduler
            // assembly. The GUID name keeps this file apart, and it is deleted in finally.
            var tunes = Path.Combine(Path.GetDirectoryName(typeof(QueueStorage).Assembly.Location), "AutoTunes");
            Directory.CreateDirectory(tunes);
            using (var stream = File.Create(Path.Combine(tunes, name + ".xml")))
                new XmlSerializer(typeof(ArrayList), null, new[] { typeof(MassSettings) }, new XmlRootAttribute("AutoTune"), null).Serialize(stream, new ArrayList { new MassSettings() });
            Welnovel.Msd.Communication.Helpers.Analytic3DataPath.TmpRoot = _connected.Folder;
            using (var mail = new MailServer())
            using (var pm3 = new Pm3Device())
            using (var msd = new MsdDevice { DiagnosticInterval = 200 })
            {
                msd.Start(IPAddress.Loopback, 0, false);
                var profile = new Welnovel.Panel.Profile.Profile { Name = "Msd" + Guid.NewGuid().ToString("N"), Id = "PM3" };
                profile.Sessions.Items.Add(new Session.Session());
                var connection = Pm3.Start(pm3);
                profile.Connection.Address = profile.Connection.MsdAddress = connection.Address;
                profile.Connection.Port = connection.Port;
                profile.Connection.MsdPort = msd.Port;
                profile.Connection.IsMsdOn = true;
                var instrument = profile.Instrument;
                var scheduler = profile.SchedulerManager.Scheduler;
                try
                {
                    instrument.Connect(profile.Connection.Serialize());
                    Pm3.WaitFor(() => instrument.IsConnected && ((IMsdSupport)instrument).MsdProcessor.IsConnected, "PM3 and MSD connected", 30000);
                    // The instrument's tune, as the tuner saves it: the setup starts from the last EI+ one.
                    ((Welnovel.Msd.Communication.Msd)((IMsdSupport)instrument).MsdProcessor.Msd).Tunes.Save(new Tune());
                    var task = new MsdSetupTask { SetupAction = MsdSetupAction.Tune, AutoTuneName = name, CommChannelId = "EmailCommunicationChannel" };
                    // Empty and trailing entries must be skipped: exactly two messages are
                    // expected.
                    task.Recepients = "first@example.com;;second@example.com;";
                    scheduler.Events[0].Tasks.Add(task);
                    scheduler.Engine.Start();

                    // The tune step and the mailing are given up to 120 s.
                    Pm3.WaitFor(() => mail.Messages.Length == 2, "one message each", 120000);
                    Pm3.WaitFor(() => task.Status == SchedulerTaskStatus.Finished && !scheduler.IsBusy, "setup ended");
                    // Messages arrive in the order the recipients are listed.
                    Assert.Contains("To: first@example.com", mail.Messages[0]);
                    Assert.Contains("To: second@example.com", mail.Messages[1]);
                    Assert.All(mail.Messages, message => Assert.Contains("The analysis was executed successfully.", message));
                }
                finally
                {
                    profile.AnalysisProcessorManager?.Dispose();
                    instrument.Disconnect();
                    Welnovel.Msd.Communication.Helpers.Analytic3DataPath.TmpRoot = null;
                    File.Delete(Path.Combine(tunes, name + ".xml"));
                }
            }
        }

        [Fact]
        public void TestButtonsPathMailsTheChannelsTestMessageToItsTestRecipients()
        {
            var channel = CommunicationChannelsPluginManager.Instance["EmailCommunicationChannel"];
            var settings = channel.GetSettings();
            // What the settings editor binds is what the Test button reads.
            Assert.Same(settings, channel.GetSettings());
            settings.TestRecipient = "first@example.com;;second@example.com;";
            settings.TestMessage = "Notification test";
            using (var mail = new MailServer())
            {
                // As Welnovel.Panel.Scheduler.UI's MsdSetupTabControl.TestClick sends it.
                channel.SendMessage(settings.TestRecipient.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries), settings.TestMessage);

                Pm3.WaitFor(() => mail.Messages.Length == 2, "one message each");
                Assert.All(mail.Messages, message => Assert.Contains("Notification test", message));
            }
        }

        [Fact]
        public void ReportGoesAttachedAndARecipientThatCannotBeSentToIsSkipped()
        {
            var report = Path.Combine(_connected.Folder, "report.xps");
            File.WriteAllText(report, "report");
            var channel = (IAttachableCommunicationChannel)CommunicationChannelsPluginManager.Instance["EmailCommunicationChannel"];
            using (var mail = new MailServer())
            {
                channel.SendMessage(new[] { "not an address", "third@example.com" }, "Setup done", new[] { report });

                Pm3.WaitFor(() => mail.Messages.Length == 1, "message sent");
                Assert.Contains("To: third@example.com", mail.Messages[0]);
                // The attachment is named by its file name in the message's MIME header.
                Assert.Contains("filename=report.xps", mail.Messages[0]);
            }
        }
    }
}
