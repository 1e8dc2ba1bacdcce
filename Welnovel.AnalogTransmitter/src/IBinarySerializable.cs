/*
 * Contract for objects that write themselves to a StreamWrapper.
 */
namespace Welnovel.AnalogTransmitter
{
    public interface IBinarySerializable
    {
        void Serialize(StreamWrapper stream);
    }
}
