/*
 * Internal contract exposing an E12 object and its MoxaType.
 */
using Welnovel.AnalogTransmitter.Helpers;

namespace Welnovel.AnalogTransmitter
{
    internal interface IE12Device
    {
        E12 E12 { get; }
        MoxaType Type { get; }
    }
}
