using System.IO;

namespace Welnovel.Panel.Common.Communication
{
    public delegate void ServerDataEventHandler(Stream stream);

    /// <summary>
    /// Same as ServerDataEventHandler, but also names the Client the data came from.
    /// </summary>
    public delegate void ServerDataExEventHandler(Client sender, Stream stream);

    public delegate void ClientEventHandler(object sender, ClientStream clientStream);
}
