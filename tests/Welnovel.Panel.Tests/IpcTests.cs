using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using Welnovel.Panel.IPC;
using Xunit;

namespace Welnovel.Panel.Tests
{
    public class IpcTests
    {
        [Fact]
        public void PanelContractIsDuplexAndItsStateCrossesTheWire()
        {
            // The description is read from the attributes as WCF sees them, so IPanelClient must
            // be declared as IPanel's callback contract.
            var contract = ContractDescription.GetContract(typeof(IPanel));
            Assert.Equal(typeof(IPanelClient), contract.CallbackContractType);
            Assert.NotEmpty(contract.Operations);

            var serializer = new DataContractSerializer(typeof(PanelState));
            using (var stream = new MemoryStream())
            {
                // In a DataContractSerializer round trip, a member not marked as data would come
                // back as its default.
                serializer.WriteObject(stream, new PanelState { Stage = PanelStage.Analysis, StageTime = 12.5 });
                stream.Position = 0;
                var state = (PanelState)serializer.ReadObject(stream);
                Assert.Equal(PanelStage.Analysis, state.Stage);
                Assert.Equal(12.5, state.StageTime);
            }
        }
    }
}
