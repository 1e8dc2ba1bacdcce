/*
 * Maps the configuration block a device returns after a ReadConfigurationPacket onto plain
 * properties. Serialize drives both directions through the Wrapper: each call is one field, so the
 * call order fixes every byte offset, and reading fills the properties in that same order.
 * UsrProcessor reads a reply from its first byte with a ReaderWrapper, and ToUsr then copies the
 * static IP, module name, telnet local port and MAC onto a Usr.
 */
using System;
using System.Linq;
using System.Net;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.UsrManagement
{
    public class ConfigPacket : NotifyPropertyChanged, IPacket<byte>
    {
        /// <summary>
        /// Moving, removing or resizing any call shifts all later fields; the width arguments give
        /// the fixed sizes of the strings and byte arrays, e.g. 16 for the module name and 30 for
        /// the telnet URL.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => ucSequenceNum, b => ucSequenceNum = b);
            wrapper.AsByte(() => ucCRC, b => ucCRC = b);
            wrapper.AsByte(() => ucVersion, b => ucVersion = b);
            wrapper.AsByte(() => ucFlags, b => ucFlags = b);
            wrapper.AsUInt16(() => usLocationURLPort, u => usLocationURLPort = u);
            wrapper.AsUInt16(() => usHTTPServerPort, u => usHTTPServerPort = u);
            wrapper.AsByte(() => ucUserFlag, b => ucUserFlag = b);
            wrapper.AsBytes(4, () => ulStaticIP.GetAddressBytes().Reverse().ToArray(), bytes => ulStaticIP = new IPAddress(bytes.Reverse().ToArray()));
            wrapper.AsBytes(4, () => ulGatewayIP.GetAddressBytes().Reverse().ToArray(), bytes => ulGatewayIP = new IPAddress(bytes.Reverse().ToArray()));
            wrapper.AsBytes(4, () => ulSubnetMask.GetAddressBytes().Reverse().ToArray(), bytes => ulSubnetMask = new IPAddress(bytes.Reverse().ToArray()));
            wrapper.AsString(16, () => ucModName, s => ucModName = s);
            wrapper.AsString(6, () => username, s => username = s);
            wrapper.AsString(6, () => password, s => password = s);
            wrapper.AsByte(() => ucNetSendTime, b => ucNetSendTime = b);
            wrapper.AsUInt16(() => uiId, obj => uiId = obj);
            wrapper.AsByte(() => ucIdType, b => ucIdType = b);
            wrapper.AsBytes(6, () => ucUserMAC, bytes => ucUserMAC = bytes);
            wrapper.AsBytes(8, () => ucReserved, bytes => ucReserved = bytes);
            wrapper.AsUInt32(() => ulBaudRate, u => ulBaudRate = u);
            wrapper.AsByte(() => ucDataSize, b => ucDataSize = b);
            wrapper.AsByte(() => ucParity, b => ucParity = b);
            wrapper.AsByte(() => ucStopBits, b => ucStopBits = b);
            wrapper.AsByte(() => ucFlowControl, b => ucFlowControl = b);
            wrapper.AsUInt32(() => ulTelnetTimeout, u => ulTelnetTimeout = u);
            wrapper.AsUInt16(() => usTelnetLocalPort, obj => usTelnetLocalPort = obj);
            wrapper.AsUInt16(() => usTelnetRemotePort, obj => usTelnetRemotePort = obj);
            wrapper.AsString(30, () => uiTelnetURL, s => uiTelnetURL = s);
            wrapper.AsBytes(4, () => ulTelnetIPAddr.GetAddressBytes().Reverse().ToArray(), bytes => ulTelnetIPAddr = new IPAddress(bytes.Reverse().ToArray()));
            wrapper.AsByte(() => ucFlags1, b => ucFlags1 = b);
            wrapper.AsByte(() => ucWorkMode, b => ucWorkMode = b);
            wrapper.AsUInt32(() => uiPackLen, u => uiPackLen = u);
            wrapper.AsByte(() => ucPackTime, b => ucPackTime = b);
            wrapper.AsByte(() => ucTimeCount, b => ucTimeCount = b);
            wrapper.AsByte(() => TCPServerType, b => TCPServerType = b);
            wrapper.AsUInt32(() => ucReserved1, u => ucReserved1 = u);
        }

        /// <summary>
        /// Id and MaxLength are not written by Serialize, and unlike the other packet classes they
        /// are plain settable values.
        /// </summary>
        public byte Id { get; set; }
        public byte MaxLength { get; set; }
        
        public event EventHandler Updated;
        /// <summary>
        /// These auto-properties bypass SetProperty, so assigning them, deserialization included,
        /// sends none of the change notification the other packet classes send through it.
        /// </summary>
        public byte ucSequenceNum { get; set; }
        public byte ucCRC { get; set; }
        public byte ucVersion { get; set; }
        public byte ucFlags { get; set; }
        public ushort usLocationURLPort { get; set; }
        public ushort usHTTPServerPort { get; set; }
        public byte ucUserFlag { get; set; }
        public IPAddress ulStaticIP { get; set; }
        public IPAddress ulGatewayIP { get; set; }
        public IPAddress ulSubnetMask { get; set; }
        /// <summary>
        /// Read as fixed-width text; ToUsr trims NUL characters from both ends of ucModName, and a
        /// device whose trimmed name is empty is not reported.
        /// </summary>
        public string ucModName { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public byte ucNetSendTime { get; set; }
        public ushort uiId { get; set; }
        public byte ucIdType { get; set; }
        /// <summary>
        /// ToUsr turns ucUserMAC into Usr.MacAddress as concatenated hex digits.
        /// </summary>
        public byte[] ucUserMAC { get; set; }
        public byte[] ucReserved { get; set; }
        public uint ulBaudRate { get; set; }
        public byte ucDataSize { get; set; }
        public byte ucParity { get; set; }
        public byte ucStopBits { get; set; }
        public byte ucFlowControl { get; set; }
        public uint ulTelnetTimeout { get; set; }
        public ushort usTelnetLocalPort { get; set; }
        public ushort usTelnetRemotePort { get; set; }
        public string uiTelnetURL { get; set; }
        public IPAddress ulTelnetIPAddr { get; set; }
        public byte ucFlags1 { get; set; }
        public byte ucWorkMode { get; set; }
        public uint uiPackLen { get; set; }
        public byte ucPackTime { get; set; }
        public byte ucTimeCount { get; set; }
        public byte TCPServerType { get; set; }
        public uint ucReserved1 { get; set; }
    }
}
