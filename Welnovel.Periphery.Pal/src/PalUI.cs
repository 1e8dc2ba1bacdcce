using System.Collections.ObjectModel;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Module and mode lists handed to the user interface.
    /// </summary>
    public class PalUISettings
    {
        public ObservableCollection<PalModule> AvailableModules { get; set; }

        public ObservableCollection<string> AvailableInjectionModes { get; set; }

        public ObservableCollection<InjectionMode> AvailableModes { get; set; }
    }

    public class PalUIData
    {
        /// <summary>
        /// Tells the receiver how to read Data.
        /// </summary>
        public PalUICommand Id { get; set; }

        public dynamic Data { get; set; } 
    }
}
