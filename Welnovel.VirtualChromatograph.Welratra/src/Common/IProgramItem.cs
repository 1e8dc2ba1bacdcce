/*
 * Every device register block follows this contract. Serialize moves its values through a
 * StreamWrapper, and StartAddress and Length locate the block.
 */
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Welratra.Helpers;
using System.ComponentModel;

namespace Welnovel.VirtualChromatograph.Welratra.Common
{
    public interface IBinarySerializable
    {
        void Serialize(StreamWrapper stream);
    }

    public interface IDevicePart : IBinarySerializable, INotifyPropertyChanged
    {
        ushort StartAddress { get; }

        ushort Length { get; }
    }
}
