/*
 * Common packet contract: M, P and C bytes, MaxLength, an Updated event, change notification and
 * binary serialization.
 */
using System;
using System.ComponentModel;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// Пакет данных
    /// </summary>
    public interface IPacket : INotifyPropertyChanged, IBinarySerializable
    {
        byte M { get; }
        byte P { get; }
        byte C { get; }
        byte MaxLength { get; }
        event EventHandler Updated;
    }
}
