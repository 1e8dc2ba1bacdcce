using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.ModBus.ModBusParams;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
using Welnovel.Panel.CommonPM3;
using Welnovel.Panel.Profile;
using Welnovel.Pm3.Device;
using Xunit;

namespace Welnovel.Panel.Logic.Tests
{
    using Profile = Welnovel.Panel.Profile.Profile;

    /// <summary>
    /// A profile of the PM3 stand-in, connected once through the profile manager. Switching the active profile
    /// writes to the globals server, which Mono cannot reach (duplex named pipes), so the tests share one.
    /// </summary>
    public class ConnectedProfile : IDisposable
    {
        public readonly Pm3Device Device = new Pm3Device();
        /// <summary>
        /// A fresh name on every run keeps the saved profile apart from profiles left by other
        /// runs.
        /// </summary>
        public readonly Profile Profile = new Profile { Name = "Test" + Guid.NewGuid().ToString("N"), Id = "PM3" };
        /// <summary>
        /// A unique temporary folder holds the projects, methods and temporary data. Dispose
        /// deletes it with everything in it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "Profile" + Guid.NewGuid().ToString("N"));

        /// <summary>The profile as connecting saved it (later runs of the scheduler save it again).</summary>
        public readonly Profile Saved;

        public ConnectedProfile()
        {
            Directory.CreateDirectory(Folder);
            // Temporary chromatogram data goes under the test folder. Dispose sets this back to
            // null before the folder is deleted.
            Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = Folder;
            var connection = Pm3.Start(Device);
            Profile.Connection.Address = connection.Address;
            Profile.Connection.Port = connection.Port;
            // The tests use Sessions.Items[0], so one session has to exist before connecting.
            Profile.Sessions.Items.Add(new Session.Session());
            ProfileManager.Instance.Profiles.Add(Profile);
            ProfileManager.Instance.Connect(Profile);
            // The file is read right after Connect, so Saved holds what connecting wrote, before
            // later scheduler runs save the profile again.
            Saved = Serializer.DeserializeFromFile<Profile>(Profile.FileName);
            // Every test can rely on a connected instrument with all of its params loaded, or the
            // fixture fails within the default 15 seconds.
            Pm3.WaitFor(() => Profile.Instrument.IsConnected && Profile.Instrument.IsAllParamsLoaded, "instrument connected");
        }

        public string Project => Path.Combine(Folder, "Projects", "Test");

        /// <summary>A method file whose instrument part sets the oven to the temperature given (and the analysis time, minutes).</summary>
        public string SaveMethod(string name, double temperature, double? analysisTime = null)
        {
            var method = Path.Combine(Folder, name + ".mthx");
            var package = new ChromatogramPackage();
            package.Chromatogram.InstrumentXml = Regex.Replace(Profile.Instrument.GetModeXml(ModeType.Method), "(<Param Id=\"Temp\" Value=\")[^\"]*", "${1}" + temperature);
            if (analysisTime.HasValue)
                package.Chromatogram.InstrumentXml = Regex.Replace(package.Chromatogram.InstrumentXml, "(<Param Id=\"AnalysisTime\" Value=\")[^\"]*", "${1}" + analysisTime.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            MethodHelper.SavePackage(package, method);
            return method;
        }

        public IEnumerable<Command> ReceivedSince(int count) => Device.Received.ToArray().Skip(count);

        public void Dispose()
        {
            // The analysis host of each session (a WCF service) is closed as the profile closes it when its
            // instrument goes.
            Profile.AnalysisProcessorManager.Dispose();
            Profile.Instrument.Disconnect();
            ProfileManager.Instance.RemoveProfile(Profile);
            Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = null;
            Directory.Delete(Folder, true);
            Device.Dispose();
        }
    }

    /// <summary>
    /// Every class marked [Collection("ProfileManager")] gets this same ConnectedProfile instance.
    /// xUnit runs the tests of one collection one after another, never in parallel.
    /// </summary>
    [CollectionDefinition("ProfileManager")]
    public class ProfileManagerCollection : ICollectionFixture<ConnectedProfile>
    {
    }

    [Collection("ProfileManager")]
    public class ProfileTests
    {
        private readonly ConnectedProfile _connected;

        public ProfileTests(ConnectedProfile connected)
        {
            _connected = connected;
        }

        [Fact]
        public void ConnectedProfileIsSavedHoldsItsMutexAndHasItsInstrument()
        {
            var profile = _connected.Profile;
            // Connecting through the manager made this profile the active one.
            Assert.Same(profile, ProfileManager.Instance.ActiveProfile);
            Assert.True(profile.Instrument.IsConnected);
            var taken = true;
            // A mutex belongs to the thread that took it, so the check runs on a fresh thread.
            // WaitOne(0) there returns false while the profile still holds the mutex.
            var other = new Thread(() => { using (var mutex = new Mutex(false, @"Global\" + profile.ProfileId)) taken = mutex.WaitOne(0); });
            other.Start();
            other.Join();
            Assert.False(taken);
            Assert.Equal(profile.ProfileId, _connected.Saved.ProfileId);
            Assert.Equal(_connected.Device.Port, _connected.Saved.Connection.Port);
        }

        [Fact]
        public void RunStartedFromTheProfileRecordsTheDetectorChannel()
        {
            var profile = _connected.Profile;
            // The detector param's id, as a string, is the id of its channel.
            var signal = profile.Instrument.Params["D", 1, "S"].Id.ToString();
            Assert.Contains(profile.Channels, channel => channel.Id == signal);
            // The channel chosen for the session, as a method file's channel list chooses it (MethodLoader).
            profile.ActivateChannels(new[] { signal }, profile.Sessions.Items[0]);
            var processor = (AnalysisProcessor)profile.AnalysisProcessorManager[profile.Sessions.Items[0]];
            processor.Start(false);
            try
            {
                // The run counts as recorded once the session's processor has a channel with that
                // id holding at least one sample.
                Pm3.WaitFor(() => processor.GetChannels().Any(channel => channel.Id == signal && channel.Count > 0), "detector recorded");
            }
            finally
            {
                // The processor is stopped even when the wait fails, so it does not keep recording
                // into the tests that follow.
                processor.Stop();
            }
        }

        [Fact]
        public void ACombinedProfilesFileThatCannotBeReadIsKeptAndTheProfileFilesAreRead()
        {
            var file = Path.Combine(_connected.Folder, "PanelProfiles.xml");
            // The XML is cut off in the middle of an element, so it cannot be deserialized.
            File.WriteAllText(file, "<ArrayOfProfile><Profile");
            // A copy of the loaded profiles, so the finally block can restore them.
            var profiles = ProfileManager.Instance.Profiles.ToArray();
            // As at start, no profile is read yet.
            ProfileManager.Instance.Profiles.Clear();
            try
            {
                // The assertions below require the unreadable file to stay on disk and the
                // connected profile to be read back from its own file.
                ProfileManager.Instance.CommonDeserialize(file);

                Assert.True(File.Exists(file));
                Assert.Contains(ProfileManager.Instance.Profiles, p => p.ProfileId == _connected.Profile.ProfileId);
            }
            finally
            {
                // The shared manager gets back the profile objects the other tests use.
                ProfileManager.Instance.Profiles.Clear();
                foreach (var profile in profiles)
                    ProfileManager.Instance.Profiles.Add(profile);
            }
        }

        [Fact]
        public void MethodCheckComparesTheMethodValuesWithTheInstrument()
        {
            var instrument = _connected.Profile.Instrument;
            var method = instrument.GetModeXml(ModeType.Method);
            // An unchanged method produces no message. With Temp set to 123 the message names the
            // temperature parameter in the Panel's own language.
            Assert.True(string.IsNullOrEmpty(instrument.CheckMode(ModeType.Method, method, 1)));
            Assert.Contains("Температура", instrument.CheckMode(ModeType.Method, Regex.Replace(method, "(<Param Id=\"Temp\" Value=\")[^\"]*", "${1}123"), 1));
        }

        [Fact]
        public void MethodLoadedToRunReachesTheInstrument()
        {
            // The count before the load, so only commands sent after it are searched.
            var sent = _connected.Device.Received.Count;
            var instrument = _connected.Profile.Instrument;
            // As MethodLoader loads a method file's instrument part.
            instrument.SetModeXml(ModeType.Run, Regex.Replace(instrument.GetModeXml(ModeType.Method), "(<Param Id=\"Temp\" Value=\")[^\"]*", "${1}47"));
            // Data.Item is an object, so Equals matches only a double 47.0, not an integer 47.
            Pm3.WaitFor(() => _connected.ReceivedSince(sent).Any(c => c.Device.Id == "T" && c.Param.Id == "Temp" && Equals(c.Data.Item, 47.0)), "method sent");
        }

        [Fact]
        public void ModBusShutDownSwitchesTheInstrumentOff()
        {
            var sent = _connected.Device.Received.Count;
            Assert.True(_connected.Profile.ModBusEngine.ShutDown());
            Pm3.WaitFor(() => _connected.ReceivedSince(sent).Any(c => c.Device.Id == "N" && c.Param.Id == "SD"), "switch-off sent");
        }

        // A listener of the ModBus command register's Command notice reads the command just written.
        [Fact]
        public void ModBusCommandNoticeCarriesTheNewCommand()
        {
            // The param stands alone, with no profile or engine behind it.
            var param = new ChromatographCommandParam();
            var seen = new List<ChromatographCommand>();
            param.PropertyChanged += (s, e) => { if (e.PropertyName == "Command") seen.Add(param.Command); };
            // Connect only answers, whichever command executor is set.
            param.Value = (ushort)ChromatographCommand.Connect;
            // Assert.Single fails on zero notices or on more than one.
            Assert.Equal(ChromatographCommand.Connect, Assert.Single(seen));
        }

        [Fact]
        public void MaintenanceCountersAreKeptUnderTheSerialOfTheConnectedInstrument()
        {
            var maintenance = _connected.Profile.Maintenance;
            // The counters load after connecting, so the test waits for them to appear.
            Pm3.WaitFor(() => maintenance.MaintenanceDevice != null, "counters loaded");
            Assert.Equal(_connected.Device.SerialNumber, maintenance.MaintenanceDevice.DeviceSerial);
        }

        [Fact]
        public void PanelManagerSeesEachProfileByItsOwnMutexAndLetsItGo()
        {
            // The check is private, so reflection reaches it.
            var check = typeof(Welnovel.Panel.Manager.Profile).GetMethod("IsPanelProfileActive", BindingFlags.NonPublic | BindingFlags.Instance);
            // Checked from a thread of its own, as the manager service is a process of its own.
            Func<string, bool> active = id =>
            {
                var result = false;
                // Each check gets its own manager Profile, which the using disposes.
                var checker = new Thread(() => { using (var p = new Welnovel.Panel.Manager.Profile { Id = "PM3", ProfileId = id }) result = (bool)check.Invoke(p, null); });
                checker.Start();
                checker.Join();
                return result;
            };
            // A braced GUID that no profile uses.
            var other = Guid.NewGuid().ToString("B");
            Assert.True(active(_connected.Profile.ProfileId));
            Assert.False(active(other));
            var taken = false;
            // Taking the unused id's mutex after the check shows the manager's check did not keep
            // it held.
            var thread = new Thread(() => { using (var mutex = new Mutex(false, @"Global\" + other)) taken = mutex.WaitOne(0); });
            thread.Start();
            thread.Join();
            Assert.True(taken);
        }
    }
}
