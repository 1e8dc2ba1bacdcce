/*
 * Delegate type that returns an E1241 instance when invoked.
 */
namespace Welnovel.AnalogTransmitter
{
    public delegate E1241 MxioGetHandle();
}
