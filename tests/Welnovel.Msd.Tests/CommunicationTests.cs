using System.Collections.Generic;
using System.Linq;
using System.Net;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Scanning;
using Xunit;

namespace Welnovel.Msd.Tests
{
    // MSD stand-in sessions share the static data root, so they run one at a time
    [Collection("MsdSession")]
    public class CommunicationTests
    {
        /// <summary>
        /// With discovery on and no connection made, the test builds the Msd itself from the
        /// discovered answer.
        /// </summary>
        [Fact]
        public void DiscoveryFindsTheMsdAndItInitialisesToWaitingForMethod()
        {
            using (var session = new MsdSession(discovery: true, connect: false))
            {
                var found = Discovery.Run(600, IPAddress.Loopback, IPAddress.Loopback, log: session.Log);
                // Assert.Single fails on no answer and on a duplicate one, so the instrument must
                // reply exactly once.
                var info = Assert.Single(found);
                Assert.Equal("MSD00001", info.Id);

                // Kept in the session so its Dispose closes this Msd too.
                session.Msd = new Communication.Msd(new ConnectionInfo(info, session.Device.Port), session.Log);
                Assert.True(MsdSession.WaitFor(() => session.Msd.Status.Stage == Stage.WaitingForMethod));
                Assert.Equal("MSD00001", session.Msd.Connection.Identify.SerialId);
                // Compared to 3 decimal places.
                Assert.Equal(1100, session.Msd.Connection.Configuration.Frequency, 3);
                // init queried flash counters, direct input, stop, RF power, configuration and polarity
                lock (session.Device.Received)
                    Assert.Subset(new HashSet<byte>(session.Device.Received), new HashSet<byte> { 0x02, 0x38, 0x06, 17, 41, 48, 49, 42 });
            }
        }

        [Fact]
        public void ANegativeBenderIsReadBackAtTheNextStart()
        {
            using (var session = new MsdSession())
            {
                Assert.True(MsdSession.WaitFor(() => session.Msd.Status.Stage == Stage.WaitingForMethod));
                Assert.True(session.Msd.Connection.SendConfiguration(new ConfigurationWritable { Frequency = 1100, Bender = -10, DcRfRatio = 1 }));
                // Disposed by hand: the next line replaces session.Msd, and the session only
                // disposes the Msd it holds at the end.
                session.Msd.Dispose();

                // the next start reads the configuration from the instrument and sends it back
                session.Msd = new Communication.Msd(new ConnectionInfo("127.0.0.1", session.Device.Port), session.Log);
                Assert.True(MsdSession.WaitFor(() => session.Msd.Status.Stage == Stage.WaitingForMethod));
                // Compared to 1 decimal place; the sign must survive the round trip.
                Assert.Equal(-10, session.Msd.Connection.Configuration.Bender, 1);
            }
        }

        [Fact]
        public void MethodRunDeliversItsScansThenTheEnd()
        {
            using (var session = new MsdSession())
            {
                var msd = session.Msd;
                Assert.True(MsdSession.WaitFor(() => msd.Status.Stage == Stage.WaitingForMethod));
                // the tune comes from the instrument's flash
                msd.Flash.Tune = new Tune();
                var scans = new List<ScanBuilded>();
                var ended = false;
                // A null scan marks the end of the run. Other scans are cloned under the lock, so
                // later changes to the delivered object leave the list unchanged.
                msd.ScanBuilded += scan =>
                {
                    if (scan == null)
                        ended = true;
                    else
                        lock (scans)
                            scans.Add(scan.Clone());
                };
                // An analyse time of 1 s over 0.25 s scans gives about 1 / 0.25 = 4 scans; the
                // check below asks for 3 to allow for timing.
                var method = Method.Create(new MethodScan { MinMass = 50, MaxMass = 250, Duration = 0.25 });
                method.AnalyseTime = System.TimeSpan.FromSeconds(1);
                method.Segments[0].IsCatodeOn = true;

                // the calibration gas is let in, as the tunes do
                Assert.True(msd.Connection.OpenValves(Welnovel.Msd.Communication.Frames.VacuumValves.CalGas1));
                Assert.True(msd.SendMethod(method, waitStart: false));
                Assert.True(MsdSession.WaitFor(() => ended));
                Assert.True(scans.Count >= 3);
                var first = scans[0];
                Assert.Equal(50, first.MinMass);
                Assert.Equal(250, first.MaxMass);
                // 15 samples per mass; the strongest is the calibration gas peak at 69
                Assert.Equal(3000, first.Values.Count);
                var top = first.Values.IndexOf(first.Values.Max());
                // The range allows for the sampling step around mass 69.
                Assert.InRange(first.ValuesIndexToMass(top), 68.5, 69.8);
                // Waited for rather than asserted at once, as the stage may change after the end
                // is reported.
                Assert.True(MsdSession.WaitFor(() => msd.Status.Stage == Stage.WaitingForRun));
            }
        }
    
        [Fact]
        public void TunerAndServiceCommandsAreAnswered()
        {
            using (var session = new MsdSession())
            {
                var msd = session.Msd;
                Assert.True(MsdSession.WaitFor(() => msd.Status.Stage == Stage.WaitingForMethod));
                var connection = msd.Connection;

                Assert.True(connection.SetDac(DacChannel.Lens1, -20));
                Assert.Equal(50, connection.QueryLens(LensChannel.Lens1, -50, 0, 50).Count());
                Assert.Equal(64, connection.QueryFreq(900000, 100, 64, 1000).Count);
                Assert.Equal(10, connection.QueryGain(1000, 10).Count);
                Assert.Equal("VAC 1.0", connection.QueryVacuumVersion());
                Assert.True(connection.SendMainRom(new byte[] { 1, 2, 3 }));
                Assert.True(connection.ExitRom());
                Assert.True(connection.ChangeIp("127.0.0.1", "127.0.0.2", "255.0.0.0", "127.0.0.1"));
                // An address that does not parse is refused.
                Assert.False(connection.ChangeIp("127.0.0.1", "not an address", "255.0.0.0", "127.0.0.1"));
                // The change is refused unless the current serial is given.
                Assert.False(connection.ChangeSerialId("OTHER", "MSD00002"));
                Assert.True(connection.ChangeSerialId("MSD00001", "MSD00002"));
                Assert.True(connection.SendProxy(new byte[] { 7 }));

                // counters kept in flash: usage since the last reset, against the instrument's own
                var counters = connection.QueryCounters();
                // In minutes: the instrument reports 50000 for the pump and 20000 for the oil.
                Assert.Equal(50000, counters.Pump.TotalMinutes);
                Assert.Equal(20000, counters.Oil.TotalMinutes);
                // Before any reset, no usage is counted.
                Assert.Equal(System.TimeSpan.Zero, msd.Flash.QueryCounters(counters).TurboPumpOilCartridgeUse);
                // The reset records the pump at 49000 minutes, so usage is 50000 − 49000 = 1000
                // minutes.
                Assert.True(msd.Flash.ResetCounters(new FlashCounters { TurboPumpOilCartridgeUse = System.TimeSpan.MaxValue }, new VacuumCounters { Pump = System.TimeSpan.FromMinutes(49000) }));
                Assert.Equal(1000, msd.Flash.QueryCounters(counters).TurboPumpOilCartridgeUse.TotalMinutes);
                // The counter query is passed along so the flash can be rewritten without losing
                // the usage since the reset, as checked below.
                Assert.True(msd.Flash.SetConfiguration(new FlashConfiguration(FlashIonSource.Usual, FlashFlags.Multiplier3000V), connection.QueryCounters));
                Assert.Equal(3000, msd.Connection.Context.Configuration.MaxMultiplierVoltage);
                Assert.Equal(1000, msd.Flash.QueryCounters(counters).TurboPumpOilCartridgeUse.TotalMinutes);

                msd.Shutdown();
                // Asserted without waiting: Shutdown sets the stage before it returns.
                Assert.Equal(Stage.ShuttingDown, msd.Status.Stage);
            }
        }
    
        [Fact]
        public void TunerStartFindsTheNamedTuneOfTheInstrument()
        {
            using (var session = new MsdSession())
            {
                var msd = session.Msd;
                var saved = new Tune { DetectorGain = 123456 };
                var key = msd.Tunes.Save(saved);
                var other = new Tune { DetectorGain = 1 };
                // A polarity of −1 files this tune under the negative key used below.
                other.SetIonizationPolarity(-1);
                msd.Tunes.Save(other);

                // /tune=<file name> and the last tune of a kind, as the tuner's start looks them up
                Assert.Equal(123456, msd.Tunes[key, true].DetectorGain);
                Assert.Equal(123456, msd.Tunes[LastTune.PositiveElectronIonizationKey, false].DetectorGain);
                Assert.Equal(1, msd.Tunes["<E->", false].DetectorGain);
                // An unknown name gives null, not an exception.
                Assert.Null(msd.Tunes["missing", true]);
                // Tunes are written under the session's own data root, per instrument serial.
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(session.DataRoot, "Instruments", "MSD", "MSD00001", key + ".xml")));
            }
        }
    }
}
