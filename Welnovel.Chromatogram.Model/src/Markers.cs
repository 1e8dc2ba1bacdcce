using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Маркеры на хроматограмме</summary>
    [Serializable]
    [DataContract]
    public class Markers : Items<Marker>
    {
    }
}
