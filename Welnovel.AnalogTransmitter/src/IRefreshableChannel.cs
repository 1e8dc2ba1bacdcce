/*
 * Internal contract for channels that refresh themselves on request.
 */
namespace Welnovel.AnalogTransmitter
{
    internal interface IRefreshableChannel
    {
        void Refresh();
    }
}
