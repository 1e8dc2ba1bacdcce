using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Коллекция каналов
    /// </summary>
    [DataContract]
    [Serializable]
    public class Channels : IdItems<Channel>
    {
    }
}
