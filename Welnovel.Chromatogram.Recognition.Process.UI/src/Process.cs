/*
 * Builds one editor control for a chromatogram's recognition-process settings, reuses it, and
 * refills it from the supplied package each time the host asks for it. GetUserControl copies the
 * integration and identification settings, the names of permanent peaks and the markers of
 * integrable channels into the control. The selected row index survives these calls and is
 * restored when the control loads or is fetched again. It is reset to -1 when the chromatogram Id
 * differs from the previous call's.
 */
using System.Linq;
using Welnovel.Chromatogram.Model;
using System.Windows;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Recognition.Process.UI;
using Welnovel.Chromatogram.Recognition.Process;

namespace Welnovel.Chromatogram.Recognition.Process.UI
{
    [PluginExport("Rennodex.Chromatogram.Recognition.Process")]
    public class Process : IEditPlugin, IPluginMetadata
    {
        string IPluginMetadata.Id { get { return "Rennodex.Chromatogram.Recognition.Process"; } }

        /// <summary>
        /// Created on first access through Instance, then returned on every later call.
        /// </summary>
        ProcessUserInterface _instance;

        /// <summary>
        /// A value of -1 means there is no row to restore, and SelectRecentItem does nothing for
        /// negative values.
        /// </summary>
        int _selectedIndex = -1;

        ProcessUserInterface CreateUI()
        {
            var ui = new ProcessUserInterface();
            ui.SelectionChanged += OnDataGridSelectionChanged;
            ui.Loaded += OnUserControlLoaded;
            return ui;
        }

        string _lastChromId;

        public ProcessUserInterface Instance
        {
            get { return _instance ?? (_instance = CreateUI()); }
        }

        object IEditPlugin.GetUserControl(PluginData data, Extras settings)
        {
            // This must run before _lastChromId is overwritten below, or a switch of chromatogram
            // would never reset the selection.
            if (data.Package.Chromatogram.Id != _lastChromId)
                _selectedIndex = -1;

            var ui = Instance;
            ui.ProcessIntegration = data.Package.Chromatogram.ProcessIntegration;
            ui.ProcessIntegrationMsd = data.Package.Chromatogram.ProcessIntegrationMsd;
            ui.ProcessIdentification = data.Package.Chromatogram.ProcessIdentification;
            ui.ProcessIdentificationMsd = data.Package.Chromatogram.ProcessIdentificationMsd;
            ui.ChromatogramPackage = data.Package;
            ui.ProjectSettings = data.ProjectSettings as IProjectSettings;
            // Takes permanent peaks from all channels, sorted and deduplicated by name, so a peak
            // "A" present in two channels yields one "A".
            ui.Components = data.Package.Chromatogram.Channels.SelectMany(channel => channel.Peaks, (channel, peak) => new { channel, peak }).
                Where(a => a.peak.IsPermanent).OrderBy(a => a.peak.Name).Select(a => a.peak.Name).Distinct();
            ui.ExpertSettings = new ExpertRecognitionSettings(settings);
            
            
            PlainObservableCollection<Event> events = new PlainObservableCollection<Event>();

            var integrableChannels = data.Package.Chromatogram.Channels.Where(channel => channel.IsIntegrable);
            foreach (var channel in integrableChannels)
            {
                // Each channel's marker collection is registered with its channel before its
                // markers are added as Event items.
                events.AddCollection(channel.Markers, channel);

                foreach (var item in channel.Markers)
                    events.Add(new Event(item), channel.Markers, null);
            }

            ui.PlainEvents = events;
            
            
            // Recorded after filling, so the next call can detect a different chromatogram.
            _lastChromId = data.Package.Chromatogram.Id;

            // Restores the selection now in case the control is already loaded; the Loaded handler
            // covers it being shown later.
            SelectRecentItem();

            return ui;
        }

        private void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {
            SelectRecentItem();
        }

        private void SelectRecentItem()
        {
            if (_selectedIndex >= 0)
                Instance.SelectRecentItem(_selectedIndex);
        }

        private void OnDataGridSelectionChanged(int value)
        {
            // Keeps the index the control reports, so a later call for the same chromatogram can
            // reselect it.
            _selectedIndex = value;
        }
    }
}
