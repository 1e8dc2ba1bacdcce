/*
 * Lets the user edit a segment's list of scans and the masses, SIM widths, scan lengths and
 * settings file of each scan. ScansViewModel wraps the segment's SetupScan array in ScanViewModel
 * objects. Every add, remove, reset or Shift-move writes a new array into the segment and then
 * rebuilds all the wrappers from it. Each ScanViewModel writes user text straight into its
 * SetupScan, parsing it into ElementaryScan arrays. After each structural change it calls
 * CheckValues, which reloads the settings choices for the current polarity and ionization type and
 * lets the global settings correct the scan. A SettingsIndex change in any wrapper is re-raised on
 * the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.UI.Classes.ViewModel.Modes
{
    //For segment
    public class ScansViewModel : BaseViewModel
    {
        /// <summary>
        /// _segment is the segment being edited; every list change writes a new array back
        /// into its Scans, and the view models are rebuilt from it.
        /// </summary>
        private readonly Segment _segment;
        /// <summary>
        /// Not used directly here; both are handed to every ScanViewModel built in CreateViewScans.
        /// </summary>
        private readonly MSConfig _config;
        private readonly IScanSettings _gs;

        public ScansViewModel(Segment segment, MSConfig config, IScanSettings gs)
        {
            _segment = segment;
            _config = config;
            _gs = gs;
            // A null list becomes an empty array, so the Any, Last and Select calls in the other
            // methods can run on a segment with no scans.
            if (_segment.Scans == null)
                _segment.Scans = new SetupScan[0];
            CreateViewScans();
            // Starts on the first scan, or on null when there are none; the SelectedScan setter
            // also sets SelectedIndex.
            SelectedScan = Scans.FirstOrDefault();
        }

        public const string SelectedIndexStr = "SelectedIndex";

        /// <summary>
        /// Changed only through the SelectedScan setter; -1 is passed to IndexOf as the result to
        /// use when the scan is not in Scans.
        /// </summary>
        public int SelectedIndex
        {
            get;
            private set;
        }

        private ScanViewModel _selectedScan;

        public ScanViewModel SelectedScan
        {
            get { return _selectedScan; }
            set
            {
                _selectedScan = value;
                // The index is looked up in the current Scans array, so after ApplyNewScans
                // rebuilds the wrappers each caller assigns SelectedScan again to match the new
                // array.
                SelectedIndex = UIHelper.IndexOf(Scans, value, -1);
                // Both names are raised so bindings to the selected item and to its index refresh
                // together.
                OnPropertyChanged("SelectedScan", SelectedIndexStr);
            }
        }

        private void CreateViewScans()
        {
            // A new wrapper is built for each SetupScan, and each is subscribed to
            // ScanViewPropertyChanged through its constructor.
            Scans = _segment.Scans.Select(a => new ScanViewModel(a, _config, _gs, ScanViewPropertyChanged)).ToArray();
        }

        /// <summary>
        /// Only SettingsIndex is forwarded to the parent's listeners; other changes in a wrapper
        /// are not.
        /// </summary>
        private void ScanViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SettingsIndex")
                OnPropertyChanged("SettingsIndex");
        }

        /// <summary>
        /// The segment array is replaced first and the wrappers are then rebuilt from it, so Scans
        /// mirrors _segment.Scans when this returns.
        /// </summary>
        private void ApplyNewScans(IEnumerable<SetupScan> scans)
        {
            _segment.Scans = scans.ToArray();
            CreateViewScans();
        }

        private ScanViewModel[] _scans;

        public ScanViewModel[] Scans
        {
            get { return _scans; }
            private set
            {
                _scans = value;
                OnPropertyChanged("Scans");
            }
        }

        /// <summary>
        /// One elementary scan from mass 50 to 300 with length 0.1. In Range mode MassOrSimWidth
        /// holds the upper mass, as SetMasses also does. It is static because TikModeViewModel uses
        /// it too.
        /// </summary>
        public static ElementaryScan[] CreateDefaultRangeScan()
        {
            return new[]
                       {
                           new ElementaryScan
                               {
                                   Mass = 50,
                                   MassOrSimWidth = 300,
                                   ScanLength = 0.1
                               }
                       };
        }

        public void AddScan()
        {
            var setup = new SetupScan();
            // A new scan takes the type of the last scan, or Range when the list is empty.
            setup.Type = _segment.Scans.Any() ? _segment.Scans.Last().Type : ScanType.Range;
            setup.PolarityType = 1;
            // A Range scan gets the default 50–300 range; any other type gets a single SIM mass of
            // 50 with width 1.
            if (setup.Type == ScanType.Range)
                setup.ElementaryScans = CreateDefaultRangeScan();
            else
                setup.ElementaryScans = new[]
                                            {
                                                new ElementaryScan
                                                    {
                                                        Mass = 50,
                                                        MassOrSimWidth = 1,
                                                        ScanLength = 0.1
                                                    }
                                            };
            ApplyNewScans(_segment.Scans.AddToCollection(setup));

            // Selects the last wrapper, which is the new scan when AddToCollection appends it.
            SelectedScan = Scans.LastOrDefault();
        }

        public void RemoveScan()
        {
            // Removes the selected wrapper from the wrapper array and maps the remaining wrappers
            // back to their SetupScans; selection then moves to the last scan that is left.
            ApplyNewScans(Scans.RemoveFromCollection(new[] { SelectedScan }).Select(a => a.Scan));
            SelectedScan = Scans.LastOrDefault();
        }

        public void Default()
        {
            // Clears every scan; LastOrDefault then gives null, so nothing stays selected.
            ApplyNewScans(new SetupScan[0]);
            SelectedScan = Scans.LastOrDefault();
        }

        public void CheckAll()
        {
            // Each CheckValues call also rebuilds that scan's settings list.
            foreach (var scan in Scans)
                scan.CheckValues();
        }

        private static bool IsShiftDown()
        {
            // Reads the keyboard state at the moment of the call, so ShiftSelected behaves
            // differently while either Shift key is held.
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        /// <summary>
        /// Without Shift, this only moves the selection by delta. With Shift held, the selected
        /// scan swaps places with the scan at the target. For example, with 3 scans, SelectedIndex
        /// 0 and delta 1, newIndex is 1.
        /// </summary>
        public void ShiftSelected(int delta)
        {
            if (SelectedScan == null || Scans.Length == 0)
                return;

            var newIndex = (SelectedIndex + delta).MakeInRange(0, Scans.Length - 1);
            // When MakeInRange returns the current index, nothing changes and no notification is
            // raised.
            if (SelectedIndex == newIndex)
                return;

            if (IsShiftDown())
            {
                // The swap is done in the segment's own array. ApplyNewScans then rebuilds the
                // wrappers, and the moved scan is selected at newIndex in the new Scans.
                var scans = _segment.Scans;
                var currentScan = scans[SelectedIndex];
                scans[SelectedIndex] = scans[newIndex];
                scans[newIndex] = currentScan;

                ApplyNewScans(scans);
                SelectedScan = Scans[newIndex];
            }
            else
            {
                SelectedScan = Scans[newIndex];
            }
        }
    }

    /// <summary>
    /// Wraps one SetupScan, and every setter writes straight into it.
    /// </summary>
    public class ScanViewModel : BaseViewModel
    {
        private readonly SetupScan _scan;
        private readonly MSConfig _config;
        private readonly IScanSettings _gs;

        public const string CaptionStr = "Caption";
        public const string TypeStr = "Type";
        public const string MassesStr = "Masses";
        public const string SimWidthsStr = "SimWidths";
        public const string ScanSpeedsStr = "ScanSpeeds";
        public const string SettingsIndexStr = "SettingsIndex";

        public IScanSettings GlobalSettings
        {
            get { return _gs; }
        }

        public ScanViewModel(SetupScan scan, MSConfig config, IScanSettings gs, PropertyChangedEventHandler handler)
        {
            _scan = scan;
            _config = config;
            _gs = gs;
            // The parent's handler is attached before CreateSettingsValues runs, so the
            // SettingsIndex assignment made during construction can already reach the parent.
            PropertyChanged += handler;

            CreateSettingsValues();
        }

        public SetupScan Scan
        {
            get { return _scan; }
        }

        public string Caption
        {
            get
            {
                // Range scans show their range. Other types pass 3 to GetSimString and append
                // "..." when there are more than three elementary scans. This branch does not
                // check ElementaryScans for null the way GetMasses does.
                if (_scan.Type == ScanType.Range)
                    return GetMasses();
                return _scan.ElementaryScans.GetSimString(a => a.Mass, 3) + (_scan.ElementaryScans.Length > 3 ? "..." : "");
            }
        }

        public int Type
        {
            get { return _scan.Type; }
            set
            {
                // Only the type flag changes; the elementary scans are not converted. CheckValues
                // lets the global settings adjust them, and the empty name asks bindings to
                // refresh every property.
                _scan.Type = value;
                CheckValues();
                OnPropertyChanged("");
            }
        }

        public string Masses
        {
            get { return GetMasses(); }
            set { SetMasses(value); }
        }

        private string GetMasses()
        {
            var elementaryScans = _scan.ElementaryScans;
            // Returns null when there are no elementary scans. Non-Range types list every mass,
            // and Range uses the range form.
            if (elementaryScans == null)
                return null;
            if (_scan.Type != ScanType.Range)
                return elementaryScans.GetSimString(a => a.Mass);
            return elementaryScans.GetRangeString();
        }

        private void SetMasses(string value)
        {
            value = value ?? "";
            // Text containing "-" is parsed as a range; any other text is parsed as a list of SIM
            // masses.
            if (value.Contains("-"))
            {
                //Range
                var rMasses = value.GetRangeMasses();
                // When parsing gives nothing, the scan is left unchanged, but the notification at
                // the end is still raised.
                if (rMasses.Length != 0)
                {
                    var scan = new ElementaryScan();
                    if (rMasses.Length > 1)
                    {
                        // Two values make a range with the lower one in Mass and the higher in
                        // MassOrSimWidth, so "300-50" is stored as 50..300. An existing Range scan
                        // keeps the length of its first elementary scan; any other type is
                        // switched to Range with length 0.1.
                        scan.Mass = Math.Min(rMasses[0], rMasses[1]);
                        scan.MassOrSimWidth = Math.Max(rMasses[0], rMasses[1]);
                        scan.ScanLength = 0.1;
                        if (Type == ScanType.Range)
                            scan.ScanLength = _scan.ElementaryScans[0].ScanLength;
                        else
                            _scan.Type = ScanType.Range;
                    }
                    else
                    {
                        // A single value becomes one SIM mass. An existing SIM scan keeps the
                        // width and length of its first elementary scan; any other type gets width
                        // 1 and length 0.1 and is switched to SIM.
                        scan.Mass = rMasses[0];
                        scan.MassOrSimWidth = 1;
                        scan.ScanLength = 0.1;
                        if (Type == ScanType.Sim)
                        {
                            scan.MassOrSimWidth = _scan.ElementaryScans[0].MassOrSimWidth;
                            scan.ScanLength = _scan.ElementaryScans[0].ScanLength;
                        }
                        else
                            _scan.Type = ScanType.Sim;
                    }
                    ApplyScans(scan);
                }
            }
            else
            {
                //Sim
                var simMasses = value.GetSimMasses();
                if (simMasses.Length != 0)
                {
                    // MakeSize is asked for one entry per entered mass. A SIM scan keeps its
                    // widths and lengths and only has its masses replaced. Coming from Range, each
                    // entry is reset to width 1 and length 0.1, because MassOrSimWidth held the
                    // upper mass. For example, "100 200" on a Range scan gives masses 100 and 200,
                    // each with width 1 and length 0.1.
                    var elementaryScans = _scan.ElementaryScans.MakeSize(simMasses.Length);
                    if (Type == ScanType.Sim)
                        for (var i = 0; i < elementaryScans.Length; i++)
                            elementaryScans[i].Mass = simMasses[i];
                    else
                        for (var i = 0; i < elementaryScans.Length; i++)
                        {
                            elementaryScans[i].Mass = simMasses[i];
                            elementaryScans[i].MassOrSimWidth = 1;
                            elementaryScans[i].ScanLength = 0.1;
                        }
                    // The type is set after the loop because the branch above tests the old type.
                    _scan.Type = ScanType.Sim;
                    ApplyScans(elementaryScans);
                }
            }
            OnPropertyChanged("");
        }

        public string SimWidths
        {
            get { return _scan.ElementaryScans.GetSimString(a => a.MassOrSimWidth); }
            set
            {
                // Values are split on single spaces. MakeSize is asked for the smaller of the
                // existing count and the entered count, so with 3 scans, typing "2 3" requests 2
                // entries.
                var sWidths = (value ?? "").Split(' ').GetDoubleValues(0);
                if (sWidths.Length != 0)
                {
                    var elementaryScans = _scan.ElementaryScans.MakeSize(Math.Min(_scan.ElementaryScans.Length, sWidths.Length));
                    for (var i = 0; i < elementaryScans.Length; i++)
                        elementaryScans[i].MassOrSimWidth = sWidths[i];
                    ApplyScans(elementaryScans);
                }
                // ScanSpeeds is derived from the widths, so it is refreshed as well.
                OnPropertyChanged(SimWidthsStr, ScanSpeedsStr);
            }
        }

        public string ScanLengths
        {
            get { return _scan.ElementaryScans.GetSimString(a => a.ScanLength); }
            set
            {
                var scLengths = (value ?? "").Split(' ').GetDoubleValues(0);
                if (scLengths.Length != 0)
                {
                    // Sized the same way as in SimWidths, by the smaller of the existing and
                    // entered counts.
                    var elementaryScans = _scan.ElementaryScans.MakeSize(Math.Min(_scan.ElementaryScans.Length, scLengths.Length));
                    for (var i = 0; i < elementaryScans.Length; i++)
                        elementaryScans[i].ScanLength = scLengths[i];
                    ApplyScans(elementaryScans);
                }
                OnPropertyChanged("ScanLengths", ScanSpeedsStr);
            }
        }

        public string ScanSpeeds
        {
            get
            {
                var isSim = _scan.Type == ScanType.Sim;
                // The speed of each elementary scan is (MaxMass − MinMass) / ScanLength, taken
                // from ToScanConvertParam. For example, MinMass 50, MaxMass 300 and ScanLength 0.1
                // give 2500.
                return _scan.ElementaryScans
                    .Select(elScan => elScan.ToScanConvertParam(isSim))
                    .GetSimString(a => (a.MaxMass - a.MinMass) / a.ScanLength);
            }
        }

        public int PolarityType
        {
            get { return _scan.PolarityType; }
            set
            {
                // The settings list depends on polarity, so CheckValues rebuilds it and refreshes
                // every property.
                _scan.PolarityType = value;
                CheckValues();
            }
        }

        private int _settingsIndex;

        public int SettingsIndex
        {
            get { return _settingsIndex; }
            set
            {
                // Values that InArrayRange rejects, including the -1 that CreateSettingsValues
                // tries first, leave both the index and the scan's SettingsId unchanged.
                if (value.InArrayRange(_settingsValues.Length))
                {
                    _settingsIndex = value;
                    _scan.SettingsId = _settingsValues[value].FileName;
                    OnPropertyChanged(SettingsIndexStr);
                }
            }
        }

        public string SettingsId
        {
            get
            {
                // Shows the display text of the chosen entry, and falls back to the raw id stored
                // in the scan when no entry is chosen.
                var ind = SettingsIndex;
                if (ind.InArrayRange(_settingsIdsValues.Length))
                    return _settingsIdsValues[ind].Text;
                return _scan.SettingsId;
            }
        }

        /// <summary>
        /// Both arrays are built from the same settings list in CreateSettingsValues and are
        /// indexed by SettingsIndex.
        /// </summary>
        private SettingsFile[] _settingsValues;

        private MSDComboBoxValue[] _settingsIdsValues;

        public MSDComboBoxValue[] SettingsIdsValues
        {
            get { return _settingsIdsValues; }
            private set
            {
                _settingsIdsValues = value;
                OnPropertyChanged("SettingsIdsValues");
            }
        }

        private void ApplyScans(params ElementaryScan[] scans)
        {
            // Any replacement of the elementary scans is followed by validation.
            _scan.ElementaryScans = scans;
            CheckValues();
        }

        private void CreateSettingsValues()
        {
            // Loads the settings files for the polarity that the ionization type derives from
            // PolarityType.
            _settingsValues = _config.GetSettings(_gs.IonizationType.GetPolarityType(PolarityType), _gs.IonizationType);
            SettingsIdsValues = MSDComboBoxValue.CreateSettingsValues(_settingsValues.Select(a => a.Name));
            var curSet = _scan.SettingsId;
            // The index is reset first so that a stored id with no match leaves it at -1 rather
            // than at a position in the old list. An empty stored id matches an entry whose
            // FileName is empty.
            _settingsIndex = -1;
            SettingsIndex = _settingsValues.IndexOf(curSet,
                                           set => string.IsNullOrEmpty(curSet) ? string.IsNullOrEmpty(set.FileName) : set.FileName == curSet);
        }

        public void CheckValues()
        {
            // The settings list is rebuilt before the global settings adjust the fast-scan values
            // and the settings, and every property is refreshed last.
            CreateSettingsValues();
            _gs.IsFastScan.MakeValid(Type, _scan.ElementaryScans);
            _gs.IonizationType.MakeValidSettings(_config, _scan);
            OnPropertyChanged("");
        }
    }
}
