/*
 * Contract for a device link: connect, write raw bytes, read typed responses, disconnect.
 */
namespace Welnovel.Periphery.FirmwareLoader.Client
{
    public interface ILoaderClient
    {
        string DeviceName { get; set; }
        bool Connect(ConnectionData data);
        void Disconnect();
        void Write(byte[] data);
        ResponseType ReadResponse();
    }
}
