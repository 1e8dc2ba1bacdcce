/*
 * Detects a directly connected autosampler and creates its device and settings objects. GetRequest
 * builds the encoded configuration query, and CheckSupport parses the bytes sent back. Only a
 * matching CheckSupport updates the stored autosampler type that GetPeripheralDevice passes to
 * Device, so CheckSupport has to succeed before a device is created; otherwise the type keeps its
 * previous value.
 */
using System;
using System.IO;
using Welnovel.Panel.Common;
using Welnovel.Panel.MelsaNia;
using Welnovel.Panel.MelsaNia.Communication;
using Welnovel.Panel.MelsaNia.Model;
using Welnovel.Panel.Peripheral.Common;
using ZensaTia.Peripheral.Properties;
using PacketSerializer = Welnovel.Panel.MelsaNia.Helpers.PacketSerializer;

namespace ZensaTia.Peripheral
{
    /// <summary>
    /// Plugin of the directly connected ZensaTia autosampler: it asks for the autosampler
    /// configuration (MelsaNia frame, P = 0x0B, C = 0x82), accepts the device when that answer
    /// comes back and builds a Device of the reported front autosampler type. Its UI is
    /// ZensaTia.Peripheral.UI.PluginUI with the same Id.
    /// </summary>
    public class Plugin : IInteractiveCheckSupportPeripheralPlugin, IDirectConnectedPlugin, IVolumeEditingPlugin
    {
        public const string ID = "ZensaTia.Peripheral";

        private AutosamplerType _autosamplerType;

        public string Id => ID;

        public string Name => Resources.Plugin_Name;

        public string Icon => Resources.Icon;

        public string PluginSvg { get; set; }

        public string DefaultConnectionParameters => new ConnectionParameters().Serialize();

        public byte[] GetRequest(string connectionInfo)
        {
            var stream = new MemoryStream();
            new PacketSerializer().Serialize(stream, new AsGetConfigurationInformation());
            // GetBuffer can return more bytes than were written, so the segment is cut to
            // stream.Length before encoding.
            var encoded = new ProtocolEncoder().EncodePacket(new ArraySegment<byte>(stream.GetBuffer(), 0, (int)stream.Length));
            var request = new byte[encoded.Count];
            // The encoder returns a segment with its own offset and count, so only that range is
            // copied into the request array.
            Array.Copy(encoded.Array, encoded.Offset, request, 0, encoded.Count);
            return request;
        }

        public bool CheckSupport(byte[] data)
        {
            var configuration = new AsGetConfigurationInformation();
            var serializer = new PacketSerializer(configuration);
            var found = false;
            var encoder = new ProtocolEncoder
            {
                PacketReaded = bytes =>
                {
                    using (var stream = new MemoryStream(bytes.Array, bytes.Offset, bytes.Count))
                        found |= serializer.Deserialize(stream) == configuration;
                }
            };
            encoder.AddBytes(new ArraySegment<byte>(data));
            if (found)
                _autosamplerType = (AutosamplerType)configuration.FrontAutosampler;
            return found;
        }

        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            return new Device(communication, deviceId, Name, _autosamplerType);
        }

        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            return new Settings(device);
        }
    }
}
