using System.Collections.Generic;
using Welnovel.Periphery.ASService;
using Xunit;

namespace Welnovel.Autosamplers.Tests
{
    public class ServiceModeTests
    {
        // Welnovel.Periphery.ASService: the service tab asks the sampler to enter service mode; the model shows service
        // mode only once the device's status frame (F1) arrives, and leaves it on Dispose.
        [Fact]
        public void ServiceModeIsRequestedAndShownOnlyWhenTheDeviceReportsIt()
        {
            var communication = new ASOldCommunication();
            var sent = new List<byte[]>();
            communication.DataSend += data => sent.Add(data);
            using (var model = new ASServiceModel(communication, DagType.AS3D))
            {
                model.ServiceMode = true;
                Assert.Single(sent);
                Assert.Equal(Service.TurnServiceMode(true).WorkArray, sent[0]);
                Assert.False(model.ServiceMode);

                var status = new ServiceImportCadr().WorkArray;
                status[0] = 0xF1;
                communication.OnDataReceived(status);
                Assert.True(model.ServiceMode);
            }
            Assert.Equal(2, sent.Count);
            Assert.Equal(Service.TurnServiceMode(false).WorkArray, sent[1]);
        }

        // Welnovel.Periphery.ASService: a cassette sampler (AS2M) has no XYZ positions; the position frame (F2) that answers
        // its reset of the positions is passed over.
        [Fact]
        public void CassetteSamplerTakesThePositionFrameAfterAResetOfThePositions()
        {
            var communication = new ASOldCommunication();
            using (var model = new ASServiceModel(communication, DagType.AS2M))
            {
                model.ResetPositions();
                var position = new ServiceXYZCadr().WorkArray;
                position[0] = 0xF2;
                Assert.Null(Record.Exception(() => communication.OnDataReceived(position)));
            }
        }
    }
}
