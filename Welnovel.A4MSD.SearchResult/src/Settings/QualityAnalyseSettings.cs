/*
 * Groups an IntegrationSettings and a TriangleSettings, each created with defaults when the object
 * is constructed.
 */
using System;
using Welnovel.A4MSD.SearchResult.Common;
using System.Runtime.Serialization;

namespace Welnovel.A4MSD.SearchResult.Settings
{
    [Serializable]
    [DataContract]
    public class QualityAnalyseSettings:BasePropertyChanged
    {
        [DataMember(Name="IS")]
        private IntegrationSettings _integrationSettings = new IntegrationSettings();

        [DataMember(Name="TS")]
        private TriangleSettings _triangleSettings = new TriangleSettings();

        /// <summary>
        /// Replacing either part notifies only this property; edits inside the part notify through
        /// that part's own events.
        /// </summary>
        public IntegrationSettings IntegrationSettings
        {
            get { return _integrationSettings; }
            set { _integrationSettings = value; OnPropertyChanged("IntegrationSettings"); }
        }

        public TriangleSettings TriangleSettings
        {
            get { return _triangleSettings; }
            set { _triangleSettings = value; OnPropertyChanged("TriangleSettings"); }
        }
    }
}
