using System.Linq;
using Welnovel.Analytic.ModBus.ModBusParams.ComponentParam;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam;
using Welnovel.Converter.Logger;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;
using Xunit;

namespace Welnovel.ModBus.Tests
{
    /// <summary>
    /// The register map as the slave editor (SlaveControl) edits, saves and loads it.
    /// </summary>
    public class RegisterMapTests
    {
        static RegisterMapTests()
        {
            // Set before any slave client of this class is created.
            EventsLogger.CreateFile = false;
        }

        [Fact]
        public void SavedMapLoadsBackWithParameterTypesFoundInModBusAssemblies()
        {
            // Checked first so a missing type fails here rather than in the round trip below.
            Assert.Contains(typeof(ModBusChromatogramComponentParam), SlaveClientSerializer.ParamTypes);
            Assert.Contains(typeof(ModBusChromatogramPropertyParam), SlaveClientSerializer.ParamTypes);

            var client = new SlaveClient();
            client.Settings.DeviceNumber = 12;
            client.Cache.InputRegisters.AddNew(new ModBusChromatogramComponentParam { ComponentName = "CH4", Category = ComponentParamValueCategory.Area, ValueType = ComponentParamValueType.Double });
            client.Cache.InputRegisters.AddNew(new ModBusChromatogramPropertyParam { ValuePath = "Name", ValueType = AnalyticParamValueType.String });
            client.Cache.HoldingRegisters.AddNew(new ModBusChromatogramPropertyParam { ValuePath = "Number", ValueType = AnalyticParamValueType.Int });

            var loaded = new SlaveClient();
            // Round trip into a fresh client, so nothing is shared with the original object.
            loaded.Load(client.Serialize());

            Assert.Equal(12, loaded.Settings.DeviceNumber);
            var component = Assert.IsType<ModBusChromatogramComponentParam>(loaded.Cache.InputRegisters[0]);
            Assert.Equal("CH4", component.ComponentName);
            Assert.Equal(ComponentParamValueCategory.Area, component.Category);
            var name = Assert.IsType<ModBusChromatogramPropertyParam>(loaded.Cache.InputRegisters[1]);
            // The Double component fills registers 0 to 3, so the next parameter starts at 4.
            Assert.Equal(4, name.Address);
            Assert.Equal(AnalyticParamValueType.String, name.ValueType);
            Assert.Equal("Number", ((ModBusChromatogramPropertyParam)loaded.Cache.HoldingRegisters.Single()).ValuePath);
        }

        [Fact]
        public void NewParameterFollowsTheLastAndOverlapsMarkBothParameters()
        {
            var registers = new RegistersSet();
            var first = new ModBusChromatogramComponentParam { ValueType = ComponentParamValueType.Double };
            var second = new ModBusChromatogramComponentParam();
            registers.AddNew(first);
            registers.AddNew(second);

            // A Double takes four registers, 0 to 3, so the next one appended starts at 4.
            Assert.Equal(4, second.Address);
            Assert.True(first.IsAddressCorrect && second.IsAddressCorrect);

            // At 3 it overlaps the first parameter's registers 0 to 3, and both are marked.
            second.Address = 3;
            Assert.False(first.IsAddressCorrect);
            Assert.False(second.IsAddressCorrect);

            // A Float takes two registers, 0 and 1, so address 3 no longer overlaps.
            first.ValueType = ComponentParamValueType.Float;
            Assert.True(first.IsAddressCorrect && second.IsAddressCorrect);
        }
    }
}
