/*
 * Signature for Server's client connect and disconnect event handlers.
 */
namespace Welnovel.ModBus.Helpers
{
    public delegate void ClientEventHandler(object sender, ClientStream clientStream);
}
