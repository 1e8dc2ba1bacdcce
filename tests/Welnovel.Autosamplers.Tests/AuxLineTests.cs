using System;
using System.Linq;
using System.Net;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Scheduler.Communication;
using Welnovel.Periphery.AS2.Device;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Pm3.Device;
using Xunit;

namespace Welnovel.Autosamplers.Tests
{
    public class AuxLineTests
    {
        // Welnovel.Periphery.AS2M behind the chromatograph: the sampler reports itself on the PM3's AUX line, as the
        // instrument peripheral manager waits for; its method goes over in numbered packets with
        // the method's CRC and is confirmed, while a spoilt packet gets the method refused.
        [Fact]
        public void AS2MethodIsConfirmedThroughTheChromatographAndASpoiltOneRefused()
        {
            using (var pm3 = new Pm3Device())
            using (var sampler = new As2Sampler(1, 14))
            {
                // Port 0 lets the system pick a free port, which is read back from pm3.Port.
                pm3.Start(IPAddress.Loopback, 0, -1, 0);
                var instrument = (IPeripheralSupport)PluginFactory.Panels["PM3"].GetInstrument();
                // The address is the loopback bytes read as a UInt32 by BitConverter, in the
                // machine's byte order.
                instrument.Connect(new ConnectionParameters { ConnectionType = ConnectionType.Tcp, Address = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0), Port = pm3.Port, PluginId = "PM3" }.Serialize());
                try
                {
                    Param port = null;
                    byte[] id = null;
                    // Only the first packet with leading byte 1 is kept, together with the port it
                    // came on.
                    instrument.PeripheralDataReceived += (s, p, data) => { if (data[0] == 1 && id == null) { port = p; id = data; } };
                    // The sampler connects only after the instrument has loaded all its
                    // parameters.
                    Assert.True(SpinWait.SpinUntil(() => instrument.IsAllParamsLoaded, 15000));
                    sampler.Connect("127.0.0.1", pm3.AuxPort);
                    Assert.True(SpinWait.SpinUntil(() => id != null, 10000), "sampler reported");
                    Assert.True(new Plugin().CheckSupport(id));
                    var channel = new InstrumentPeripheralChannel();
                    channel.Initialize(instrument, port);

                    var config = new AS2Config(null);
                    var stages = new Stage[] { new AS2M14CommonParameters(), new Sampling(), new Injection() };
                    var method = new AS2Compiler<IASCompiler>().Compile(stages, config, new ASLowCompiler(config, null), 2, 7);
                    // A method counts as accepted only when the answer checks as ConfirmMethod.
                    Func<byte[], bool> confirmed = a => AS2DeviceBase<AS2Config, AS2Method, AS2SamplePreparation>.Check(a) == ASAnswer.ConfirmMethod;
                    Assert.True(PeriperyUtils.TransferMethod(channel, method, confirmed, () => false));
                    // The sampler holds exactly the method that was sent.
                    Assert.Equal(method, sampler.Methods.Single());

                    byte[] answer = null;
                    channel.DataReceived += a => { if (a[0] == 3) answer = a; };
                    var packets = PeriperyUtils.SplitPeripheryMethod(method).ToArray();
                    // Flipping all bits of one byte in the first packet makes it disagree with the
                    // method's CRC. The other packets go unchanged.
                    packets[0][4] ^= 0xFF;
                    foreach (var packet in packets)
                        channel.SendData(packet);
                    Assert.True(SpinWait.SpinUntil(() => answer != null, 10000), "answered");
                    Assert.False(confirmed(answer));
                    // The refused method is not stored, so only the first one remains.
                    Assert.Single(sampler.Methods);
                }
                finally
                {
                    // Disconnect runs in finally, so a failed assert still closes the link before
                    // pm3 and the sampler are disposed.
                    instrument.Disconnect();
                }
            }
        }
    }
}
