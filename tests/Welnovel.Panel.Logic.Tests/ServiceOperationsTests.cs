/*
 * Each test starts an in-process Pm3Device, connects the PM3 panel's instrument to it with the
 * settings Pm3.Start serializes, and waits until the instrument has loaded all its parameters. It
 * then builds a ServiceOperation: Init binds it to the instrument, events are added in the order
 * they run, and Start runs them. The first test checks that a SetParamEvent formula is evaluated
 * against a variable from an earlier VariablesEvent and the result reaches the device. The second
 * checks that a formula that cannot be evaluated ends the operation. Disconnect sits in finally,
 * so a failed wait still drops the connection.
 */
using System.Linq;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.ServiceOperations;
using Welnovel.Pm3.Device;
using Xunit;

namespace Welnovel.Panel.Logic.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these tests never run in parallel
    /// with other classes in the ProfileManager collection.
    /// </summary>
    [Collection("ProfileManager")]
    public class ServiceOperationsTests
    {
        [Fact]
        public void OperationSetsTheParamItsFormulaComputesFromTheVariables()
        {
            using (var device = new Pm3Device())
            {
                var instrument = (IInstrument2)PluginFactory.Panels["PM3"].GetInstrument();
                instrument.Connect(Pm3.Start(device).Serialize());
                try
                {
                    // Starting the operation before the parameters are loaded would race the
                    // instrument's own startup.
                    Pm3.WaitFor(() => instrument.IsAllParamsLoaded, "all params loaded");
                    var operation = new ServiceOperation();
                    operation.Init(instrument);
                    var variables = new VariablesEvent();
                    // Worked value: x = 150 and the formula x / 4 gives 37.5, the value the device
                    // must receive; the fraction shows the division is not integer division.
                    variables.Variables.Add(new Variable { Id = "x", Value = 150 });
                    operation.Events.Add(variables);
                    operation.Events.Add(new SetParamEvent { ParamId = new ParamId { DeviceId = "T", DeviceNumber = 1, ParameterId = "Temp" }, Formula = "x / 4" });
                    operation.Start();

                    // ToArray takes a copy of what the device has received so far. object.Equals
                    // compares the boxed value by type and value, so only a double 37.5 matches.
                    Pm3.WaitFor(() => device.Received.ToArray().Any(c => c.Device.Id == "T" && c.Param.Id == "Temp" && Equals(c.Data.Item, 37.5)), "temperature sent");
                    // The test waits for the operation to go idle before the finally block
                    // disconnects the instrument it is still using.
                    Pm3.WaitFor(() => !operation.IsBusy, "operation finished");
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }

        [Fact]
        public void OperationEndsAtAParamStepWhoseFormulaFails()
        {
            using (var device = new Pm3Device())
            {
                var instrument = (IInstrument2)PluginFactory.Panels["PM3"].GetInstrument();
                instrument.Connect(Pm3.Start(device).Serialize());
                try
                {
                    Pm3.WaitFor(() => instrument.IsAllParamsLoaded, "all params loaded");
                    var operation = new ServiceOperation();
                    operation.Init(instrument);
                    // No VariablesEvent defines y, so this first step's formula fails.
                    operation.Events.Add(new SetParamEvent { ParamId = new ParamId { DeviceId = "T", DeviceNumber = 1, ParameterId = "Temp" }, Formula = "y / 4" });
                    // If the failed step did not end the operation, this later step would keep it
                    // busy.
                    operation.Events.Add(new TimeWaitEvent { TimeToWait = 1 });
                    var ended = new ManualResetEventSlim();
                    // The handler is attached before Start so an IsBusy change that happens
                    // quickly is not missed.
                    operation.PropertyChanged += (sender, e) => { if (e.PropertyName == "IsBusy" && !operation.IsBusy) ended.Set(); };
                    operation.Start();
                    try
                    {
                        Assert.True(ended.Wait(15000), "the operation went on past the step that failed");
                    }
                    finally
                    {
                        // Stop runs even when the wait times out, so a run that is still going
                        // does not outlive the test.
                        operation.Stop();
                    }
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }
    }
}
