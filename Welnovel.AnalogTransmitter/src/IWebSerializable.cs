/*
 * Contract to serialize to and deserialize from a given IP address.
 */
using System.Net;

namespace Welnovel.AnalogTransmitter
{
    public interface IWebSerializable
    {
        void Serialize(IPAddress ip);
        void Deserialize(IPAddress ip);
    }
}
