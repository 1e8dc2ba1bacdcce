/*
 * Lets the user edit the Tik scans of a mode: wraps its Tik array in ScanViewModel objects and
 * exposes the last one as Tik. Turning UseTik on creates a default Range scan when none exists. A
 * SettingsIndex change in a wrapper is re-raised here, as in ScansViewModel.
 */
using System.Linq;
using System.ComponentModel;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.UI.Classes.ViewModel.Modes
{
    public class TikModeViewModel : BaseViewModel
    {
        /// <summary>
        /// The mode being edited; every change to the Tik list is written back into its Tik
        /// property.
        /// </summary>
        private readonly BaseTikMode _;
        private readonly MSConfig _config;
        private readonly IScanSettings _gs;

        public TikModeViewModel(BaseTikMode tikMode, MSConfig config, IScanSettings gs)
        {
            _ = tikMode;
            _config = config;
            _gs = gs;
            _.MakeValidUseTik();
            CreateViewScans();
        }

        private void CheckTik(bool value)
        {
            // Acts only when UseTik is turned on and the mode has no Tik scans. It then adds one
            // Range scan with polarity 1 and the default 50–300 range. Turning UseTik off keeps
            // the existing scans.
            if (value)
            {
                if (_.Tik == null || !_.Tik.Any())
                    ApplyScans(new[]
                                   {
                                       new SetupScan
                                           {
                                               PolarityType = 1,
                                               Type = ScanType.Range,
                                               ElementaryScans = ScansViewModel.CreateDefaultRangeScan()
                                           }
                                   });
            }
        }

        private ScanViewModel _tik;

        public ScanViewModel Tik
        {
            get { return _tik; }
            set
            {
                _tik = value;
                OnPropertyChanged("Tik");
            }
        }

        private void ApplyScans(params SetupScan[] scans)
        {
            _.Tik = scans;
            // The wrappers are rebuilt so that Scans and Tik follow the new array.
            CreateViewScans();
        }

        private void CreateViewScans()
        {
            // A null Tik array gives an empty wrapper list; Tik then becomes the last wrapper, or
            // null when there is none.
            Scans = _.Tik == null
                        ? new ScanViewModel[0]
                        : _.Tik.Select(a => new ScanViewModel(a, _config, _gs, ScanViewModelPropertyChanged)).ToArray();
            Tik = Scans.LastOrDefault();
        }

        private void ScanViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SettingsIndex is forwarded, to the same name on this view model.
            if (e.PropertyName == "SettingsIndex")
                OnPropertyChanged("SettingsIndex");
        }

        public bool UseTik
        {
            get { return _.UseTik; }
            set
            {
                _.UseTik = value;
                CheckTik(value);
                OnPropertyChanged("UseTik");
            }
        }

        public double? TikTime
        {
            get { return _.TikTime; }
            set
            {
                _.TikTime = value;
                OnPropertyChanged("TikTime");
            }
        }

        private ScanViewModel[] _scans;

        public ScanViewModel[] Scans
        {
            get { return _scans; }
            set
            {
                _scans = value;
                OnPropertyChanged("Scans");
            }
        }

        public void CheckAll()
        {
            // Re-validates each Tik scan and rebuilds its settings list.
            foreach (var scan in Scans)
                scan.CheckValues();
        }
    }
}
