using System.Collections.ObjectModel;

namespace Welnovel.Panel.UI.Mnemo
{
    /// <summary>
    /// Connection lines drawn between device connectors on the gas scheme.
    /// </summary>
    public class MnemoState
    {
        /// <summary>
        /// There is one shared instance. Its Connections list is created once and never replaced,
        /// so bindings to it stay valid.
        /// </summary>
        public static MnemoState Instance { get; } = new MnemoState();

        public ObservableCollection<MnemoConnectionStateData> Connections { get; } = new ObservableCollection<MnemoConnectionStateData>();
    }

    /// <summary>
    /// These properties raise no change notification, so editing an item in place does not update
    /// bound views.
    /// </summary>
    public class MnemoConnectionStateData
    {
        public string Id { get; set; }
        public string Point1Device { get; set; }
        public uint Point1Connector { get; set; }
        public string Point2Device { get; set; }
        public uint Point2Connector { get; set; }
    }
}
