/*
 * Carries the data object a GetData routed-event handler supplies.
 */
using System.Windows;

namespace Welnovel.Converter.Common
{
    public class GetDataEventArgs : RoutedEventArgs
    {
        public IDataObject Data { get; set; }
    }
}
