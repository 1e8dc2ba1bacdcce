/*
 * A serializable, change-notifying device part with start address and length.
 */
using System.ComponentModel;

namespace Welnovel.AnalogTransmitter
{
    public interface IDevicePart : IBinarySerializable, INotifyPropertyChanged
    {
        ushort StartAddress { get; }

        ushort Length { get; }
    }
}
