/*
 * Wraps a FastReport band so its visibility and new-page settings can be edited, saved and shown
 * as a tree. Subclasses assign the band and build the child wrappers. Changing IsEnabled or
 * NewPage updates the band, lets the subclass pass visibility down the tree, and then saves the
 * whole report through ReportWrapper into ReportSettings under the template's Id. Serialize and
 * Deserialize write and read one Band element per wrapper and leave the children to
 * BandsSerializer.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using FastReport;
using Welnovel.Chromatogram.Model.Helpers;
using System.Xml.Linq;
using System.Linq;


namespace Welnovel.Chromatogram.FReport.Process
{
    public abstract class BandWrapper: INotifyPropertyChanged
	{
        public const string ShowMarker = "SHOW";
        public const string EndMarker = "END";


        private readonly ReportSettings _reportSettings;


		private IList<BandWrapper> _visualChildren;

        public Visibility Visibility { get; protected set; }

		protected BandBase Band { get; set; }

		protected ReportWrapper Report
		{
			get;
			set;
		}

        public IList<BandWrapper> Bands
        {
            get { return _bands; }
        }

		/// <summary>
		/// Отображаемы ребенок
		/// </summary>
		public IEnumerable<BandWrapper> VisualChildren
		{
			// Builds the list on first read and reuses it afterwards, so bands added to Bands
			// later do not show up. A child marked to show is added as it is. An unmarked child is
			// replaced by its own visual children, recursively: if unmarked child A holds marked B
			// and C, this band lists B and C. A band whose name contains END gives an empty list.
			get
			{
				if (_visualChildren != null)
					return _visualChildren;
				_visualChildren = new List<BandWrapper>();
				if (IsStop)
					return _visualChildren;
				foreach (var band in Bands)
				{
					if (band.ShowInEditor)
					{
						_visualChildren.Add(band);
						continue;
					}
					foreach (var chBand in band.VisualChildren)
					{
						_visualChildren.Add(chBand);
					}
				}
				return _visualChildren;
			}
		}


		/// <summary>
		/// Отображается в редакторе
		/// </summary>
		internal bool ShowInEditor { get; set; }

		/// <summary>
		/// Название(<see cref="FastReport.BandBase.Name"/>) бэнда в отчете
		/// </summary>
		public string Name
		{
            get { return Band.Name; }
		}

        public bool IsEnabled
        {
            get { return Band.Visible;}
            set
            {
                
                // Returns early when the value is unchanged, so nothing is stored and no event is
                // raised.
                if (value == Band.Visible)
                    return;
                Band.Visible = value;
                // The subclass sets IsEnabled on each child wrapper, so each child that changes
                // stores settings and raises its event before this band does.
                SetBandVisibility(value);

                StoreSettings();
                PropertyChanged.Raise(this, "IsEnabled");
            }
        }

        public bool NewPage
        {
            // True only when both FastReport flags are set; the setter always writes the same
            // value to both.
            get { return Band.FirstRowStartsNewPage && Band.StartNewPage; }
            set
            {

                if (value == Band.FirstRowStartsNewPage && value == Band.StartNewPage)
                    return;
                
                Band.FirstRowStartsNewPage = value;
                Band.StartNewPage = value;

                StoreSettings();
                PropertyChanged.Raise(this, "NewPage");
            }
        }

        private void StoreSettings()
        {
            if (_reportSettings != null)
                _reportSettings.StoreString(Report.ReportTemplate.Id, Report.Serialize());
        }

        private readonly IList<BandWrapper> _bands = new List<BandWrapper>();
        protected bool IsStop { get; set; }

        /// <summary>
        /// Band is not assigned here. Each subclass sets it after this constructor, so Name and
        /// IsEnabled cannot be read before then. SHOW and END are matched case-sensitively anywhere
        /// in the name.
        /// </summary>
        protected BandWrapper(BandBase band, ReportWrapper report, Visibility visibility, ReportSettings reportSettings)
		{
            _reportSettings = reportSettings;
			ShowInEditor = band.Name.Contains(ShowMarker);
			IsStop = band.Name.Contains(EndMarker);
            Visibility = visibility;
			Report = report;
		}


        /// <summary>
        /// Установка видимости бэнда в зависимости от свойства <see cref="IsEnabled"/>
        /// </summary>
        protected abstract void SetBandVisibility(bool visible);




        internal void Serialize(XElement element)
		{
            var el = new XElement("Band");
            var atr = new XAttribute("Id", IsEnabled);
            el.Add(atr);
			// The attribute starts with a boolean value that is overwritten at once, so Id holds
			// the band name.
			atr.Value = Name;

            atr = new XAttribute(IsEnabledPropertyName, IsEnabled);
            el.Add(atr);

            atr = new XAttribute(NewPagePropertyName, NewPage);
            el.Add(atr);

            element.Add(el);

            BandsSerializer.Serialize(Bands, el);
        }

        internal void Deserialize(XElement element)
        {
            // A missing attribute leaves the current value. A present one goes through the
            // property setter, so visibility spreads to the children and settings are stored just
            // as during editing.
            var atr = element.Attribute(IsEnabledPropertyName);
            if (atr != null)
                IsEnabled = System.Convert.ToBoolean(atr.Value);

            atr = element.Attribute(NewPagePropertyName);
            if (atr != null)
                NewPage = System.Convert.ToBoolean(atr.Value);

            BandsSerializer.Deserialize(Bands, element);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region PropertyNames

        private const string IsEnabledPropertyName = "IsEnabled";
        private const string NewPagePropertyName = "NewPage";

        #endregion
    }
}
