/*
 * Contract for a source of a single double reading. It has a UI presenter, settings held as a
 * string, and events for data and settings changes.
 */
using System.Windows.Controls;

namespace Welnovel.AnalogTransmitter.DataProvider
{
    public interface ITransmitterDataProvider
    {
        UserControl Presenter { get; }
        string Settings { get; set; }
        
        double GetDataItem();
        void Initialize();

        event System.EventHandler DataChanged;

        event System.EventHandler SettingsChanged;

    }
}
