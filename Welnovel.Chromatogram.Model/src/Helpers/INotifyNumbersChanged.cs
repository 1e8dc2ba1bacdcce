/*
 * Obsolete event contract, with MessageAggregator named as the replacement; implementers expose a
 * NumbersChanged event carrying NumbersChangedEventArgs.
 */
using System;
using System.Windows;
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.Model.Helpers
{
    /// <summary>
    /// Измененяет объект на INotifyNumbersChanged
    /// </summary>
    [Obsolete("Use MessageAggregator instead")]
    public interface INotifyNumbersChanged
    {
        event EventHandler<NumbersChangedEventArgs> NumbersChanged;
    }
}
