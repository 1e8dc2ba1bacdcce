/*
 * Keeps a collection of DetectorSettings tied to one shared CommonSettings. Each added item gets
 * the current instance through the CollectionChanged handler. Assigning CommonSettings pushes the
 * new instance to all existing items before storing it. Removed items keep the reference they had.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Analytic3.ProcessCommand;

namespace Welnovel.Chromatogram.Checkup.Process
{
    public class DetectorsSettings : ObservableCollection<DetectorSettings>
    {
        public DetectorsSettings()
        {
            CollectionChanged += SelfCollectionChanged;
        }

        private void SelfCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems is null for removals and resets, so only added or replacing items get
            // linked.
            if (e.NewItems != null) 
                foreach (var ds in e.NewItems.OfType<DetectorSettings>()) 
                    ds.CommonSettings = CommonSettings;
        }

        private CommonSettings _commonSettings;
        internal CommonSettings CommonSettings 
        { 
            get { return _commonSettings; } 
            set 
            {
                foreach (var detectorSettingse in this)
                    detectorSettingse.CommonSettings = value;

                _commonSettings = value; 
            } 
        }
    }
}
