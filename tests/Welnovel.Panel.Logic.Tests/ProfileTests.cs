using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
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
        public readonly Profile Profile = new Profile { Name = "Test" + Guid.NewGuid().ToString("N"), Id = "PM3" };
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "Profile" + Guid.NewGuid().ToString("N"));

        /// <summary>The profile as connecting saved it (later runs of the scheduler save it again).</summary>
        public readonly Profile Saved;

        public ConnectedProfile()
        {
            Directory.CreateDirectory(Folder);
            Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = Folder;
            var connection = Pm3.Start(Device);
            Profile.Connection.Address = connection.Address;
            Profile.Connection.Port = connection.Port;
            Profile.Sessions.Items.Add(new Session.Session());
            ProfileManager.Instance.Profiles.Add(Profile);
            ProfileManager.Instance.Connect(Profile);
            Saved = Serializer.DeserializeFromFile<Profile>(Profile.FileName);
            Pm3.WaitFor(() => Profile.Instrument.IsConnected && Profile.Instrument.IsAllParamsLoaded, "instrument connected");
        }

        public string Project => Path.Combine(Folder, "Projects", "Test");

        /// <summary>A method file whose instrument part sets the oven to the temperature given.</summary>
        public string SaveMethod(string name, double temperature)
        {
            var method = Path.Combine(Folder, name + ".mthx");
            var package = new ChromatogramPackage();
            package.Chromatogram.InstrumentXml = Regex.Replace(Profile.Instrument.GetModeXml(ModeType.Method), "(<Param Id=\"Temp\" Value=\")[^\"]*", "${1}" + temperature);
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
            Assert.Same(profile, ProfileManager.Instance.ActiveProfile);
            Assert.True(profile.Instrument.IsConnected);
            var taken = true;
            var other = new Thread(() => { using (var mutex = new Mutex(false, @"Global\" + profile.ProfileId)) taken = mutex.WaitOne(0); });
            other.Start();
            other.Join();
            Assert.False(taken);
            Assert.Equal(profile.ProfileId, _connected.Saved.ProfileId);
            Assert.Equal(_connected.Device.Port, _connected.Saved.Connection.Port);
        }
    }
}
