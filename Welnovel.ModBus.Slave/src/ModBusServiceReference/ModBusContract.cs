using Welnovel.ModBus.Slave.ModBusServiceReference;
using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

[assembly: CLSCompliant(false)]
namespace Welnovel.ModBus.Slave.ModBusServiceReference
{
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="ModBusServiceReference.IModBusService", CallbackContract=typeof(IModBusServiceCallback))]
    public interface IModBusService
    {

        [OperationContractAttribute(Action="http://tempuri.org/IModBusService/RegisterDevice", ReplyAction="http://tempuri.org/IModBusService/RegisterDeviceResponse")]
        bool RegisterDevice(int deviceNumber, string id);

        [OperationContractAttribute(Action="http://tempuri.org/IModBusService/UnRegisterDevice", ReplyAction="http://tempuri.org/IModBusService/UnRegisterDeviceResponse")]
        void UnRegisterDevice(int deviceNumber, string id);

        [OperationContractAttribute(Action="http://tempuri.org/IModBusService/GetRegisteredDevices", ReplyAction="http://tempuri.org/IModBusService/GetRegisteredDevicesResponse")]
        int[] GetRegisteredDevices();
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IModBusServiceCallback
    {

        [OperationContractAttribute(Action="http://tempuri.org/IModBusService/ReadCoils", ReplyAction="http://tempuri.org/IModBusService/ReadCoilsResponse")]
        void ReadCoils(ref ModBusWcfEventArgs e);

        [OperationContractAttribute(Action="http://tempuri.org/IModBusService/ReadInputStatus", ReplyAction="http://tempuri.org/IModBusService/ReadInputStatusResponse")]
        void ReadInputStatus(ref ModBusWcfEventArgs e);

        [OperationContractAttribute(Action="http://tempuri.org/IModBusService/ReadHoldingRegisters", ReplyAction="http://tempuri.org/IModBusService/ReadHoldingRegistersResponse")]
        void ReadHoldingRegisters(ref ModBusWcfEventArgs e);

        [OperationContractAttribute(Action="http://tempuri.org/IModBusService/ReadInputRegisters", ReplyAction="http://tempuri.org/IModBusService/ReadInputRegistersResponse")]
        void ReadInputRegisters(ref ModBusWcfEventArgs e);

        [OperationContractAttribute(Action="http://tempuri.org/IModBusService/WriteSingleCoil", ReplyAction="http://tempuri.org/IModBusService/WriteSingleCoilResponse")]
        void WriteSingleCoil(ref ModBusWcfEventArgs e);

        [OperationContractAttribute(Action="http://tempuri.org/IModBusService/WriteSingleRegister", ReplyAction="http://tempuri.org/IModBusService/WriteSingleRegisterResponse")]
        void WriteSingleRegister(ref ModBusWcfEventArgs e);

        [OperationContractAttribute(Action="http://tempuri.org/IModBusService/WriteMultipleCoils", ReplyAction="http://tempuri.org/IModBusService/WriteMultipleCoilsResponse")]
        void WriteMultipleCoils(ref ModBusWcfEventArgs e);

        [OperationContractAttribute(Action="http://tempuri.org/IModBusService/WriteMultipleRegisters", ReplyAction="http://tempuri.org/IModBusService/WriteMultipleRegistersResponse")]
        void WriteMultipleRegisters(ref ModBusWcfEventArgs e);
    }
}
