/*
 * Presents a TSimChinaMode to the UI by wrapping each scan in a TSimChinaScanViewModel and
 * tracking the selected scan and its index. It also offers the settings files that match the
 * ionization type and polarity as a list of display values. Every edit of the scan list goes
 * through ApplyNewScans, which replaces the mode's array, rebuilds every wrapper and tells the
 * segment view model that its default values may have changed. Polarity changes and CheckAll
 * rebuild the settings list and let Validation correct the mode, then one notification refreshes
 * all bindings. Segment and TikMode are separate view models over the same mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.UI.Classes.ViewModel.Modes
{
  public class TSimChinaViewModel : BaseViewModel
  {
    private readonly TSimChinaMode _;
    private readonly MSConfig _config;
    private readonly IScanSettings _gs;
    private TSimChinaScanViewModel _selectedScan;
    private int _selectedIndex;
    private TSimChinaScanViewModel[] _scans;
    private int _settingsIndex;
    private SettingsFile[] _settingsValues;
    private MSDComboBoxValue[] _settingsIdsValues;

    public MSConfig Config
    {
      get { return _config; }
    }

    public IScanSettings GlobalSettings
    {
      get { return _gs; }
    }

    public TSimChinaViewModel(TSimChinaMode tSimChinaMode, MSConfig config, IScanSettings gs)
    {
      _ = tSimChinaMode;
      _gs = gs;
      _config = config;
      // Segment must exist before CreateSettingsValues runs, because setting SettingsIndex calls
      // Segment.CallDefValuesChanged. The lambda reads gs.IonizationType each time defaults are
      // requested, not once here.
      Segment = new BaseSegmentViewModel<TSimChinaMode>(tSimChinaMode, config, () => config.GetDefValues(tSimChinaMode, gs.IonizationType));
      
      // CreateViewScans and AddScan enumerate the model array, so null is first replaced by an
      // empty one.
      if (_.Scans == null)
      {
        _.Scans = new TSimChinaScan[0];
      }
      CreateViewScans();
      CreateSettingsValues();
      // Runs after Scans is built, because the setter looks the value up in Scans. With no scans
      // nothing is selected.
      SelectedScan = Scans.FirstOrDefault();
      TikMode = new TikModeViewModel(tSimChinaMode, config, gs);
    }

    private void CreateViewScans()
    {
      Scans = _.Scans.Select(a => new TSimChinaScanViewModel(a)).ToArray();
    }

    public BaseSegmentViewModel<TSimChinaMode> Segment { get; set; }
    public TikModeViewModel TikMode { get; set; }

    public TSimChinaScanViewModel SelectedScan
    {
      get { return _selectedScan; }
      set
      {
        _selectedScan = value;
        SelectedIndex = Scans.IndexOf(value);
        OnPropertyChanged("SelectedScan");
      }
    }

    public int SelectedIndex
    {
      get { return _selectedIndex; }
      set
      {
        _selectedIndex = value;
        OnPropertyChanged("SelectedIndex");
      }
    }

    public TSimChinaScanViewModel[] Scans
    {
      get { return _scans; }
      set
      {
        _scans = value;

        OnPropertyChanged("Scans");
      }
    }

    public double SimLength
    {
      get { return _.SimLength; }
      set
      {
        _.SimLength = value;
        OnPropertyChanged("SimLength");
      }
    }

    public int PolarityType
    {
      get { return _.PolarityType; }
      set
      {
        _.PolarityType = value;
        CheckValues();
      }
    }

    public int SettingsIndex
    {
      get { return _settingsIndex; }
      set
      {
        // Indexes outside the settings array are ignored, so the previous index and stored id
        // stay.
        if (Validation.InArrayRange(value, _settingsValues.Length))
        {
          _settingsIndex = value;
          _.SettingsId = _settingsValues[value].FileName;
          Segment.CallDefValuesChanged();
          OnPropertyChanged("SettingsIndex");
        }
      }
    }

    public string SettingsId
    {
      get
      {
        int i = SettingsIndex;
        // Shows the display text of the chosen file. If the index does not fall within the display
        // list, the raw id stored on the mode is shown instead.
        return Validation.InArrayRange(i, _settingsIdsValues.Length) ? _settingsIdsValues[i].Text : _.SettingsId;
      }
    }

    public MSDComboBoxValue[] SettingsIdsValues
    {
      get { return _settingsIdsValues; }
      private set
      {
        _settingsIdsValues = value;
        OnPropertyChanged("SettingsIdsValues");
      }
    }

    private void CheckValues()
    {
      CreateSettingsValues();
      Validation.MakeValidSettings(_gs.IonizationType, _config, _);
      // PolarityType raises no notification of its own. This call with an empty name makes
      // bindings reread every property, including it.
      OnPropertyChanged("");
    }

    private void CreateSettingsValues()
    {
      // The available files depend on both ionization type and polarity, so this list is rebuilt
      // whenever polarity changes.
      _settingsValues = _config.GetSettings(MSDHelper.GetPolarityType(_gs.IonizationType, PolarityType), _gs.IonizationType);
      SettingsIdsValues = MSDComboBoxValue.CreateSettingsValues(_settingsValues.Select(a => a.Name));

      // An empty stored id matches only a file with an empty name. When index 0 is used as the
      // fallback, the SettingsIndex setter overwrites the stored id with that file's name.
      string curSet = _.SettingsId;
      //Возможно конфигурации настроек отличаются, сложно что-то придумать. Если не найдено, то первый
      SettingsIndex = _settingsValues.IndexOf(curSet, set => string.IsNullOrEmpty(curSet) ? string.IsNullOrEmpty(set.FileName) : set.FileName == curSet, 0);
    }

    public void CheckAll()
    {
      TikMode.CheckAll();
      CheckValues();
    }

    public void ApplyNewScans(IEnumerable<TSimChinaScan> scans)
    {
      _.Scans = scans.ToArray();
      CreateViewScans();
      Segment.CallDefValuesChanged();
    }

    public void AddScan()
    {
      // The new scan copies the selected scan. If nothing is selected it copies the last scan, and
      // if the list is empty it copies a default with mass 50 and window 0.5.
      TSimChinaScan baseScan = SelectedScan != null ? SelectedScan.Scan : _.Scans.LastOrDefault();

      if (baseScan == null)
      {
        baseScan = new TSimChinaScan {WindowWidth = 0.5, Masses = new[] {50.0d}};
      }

      // Masses are copied with ToArray so the new scan does not share the base scan's array; the
      // name is not copied.
      var newSimScan = new TSimChinaScan
      {
          Masses = baseScan.Masses.ToArray(),
          RetentionTime = baseScan.RetentionTime,
          WindowWidth = baseScan.WindowWidth
      };

      ApplyNewScans(_.Scans.AddToCollection(new[] { newSimScan }));
      // ApplyNewScans rebuilt every wrapper, so the new one is found by its model reference.
      Select(newSimScan);
    }

    private void Select(TSimChinaScan scan)
    {
      SelectedScan = Scans.FirstOrDefault(a => a.Scan == scan);
    }

    public void RemoveScans(TSimChinaScanViewModel[] scans)
    {
      if (scans == null || !scans.Any()) return;
      TSimChinaScanViewModel last = scans.Last();
      // Position of the first removed item, assuming the removed scans form one block in list
      // order. For example, removing items at 2, 3 and 4 gives 4 - 3 + 1 = 2. After removal, the
      // scan that followed the block is now at position 2 and becomes selected.
      int index = Array.IndexOf(Scans, last) - scans.Length + 1;
      ApplyNewScans(Scans.RemoveFromCollection(scans).Select(a => a.Scan));
      SelectedScan = Scans.Select(index);
    }

    public void Default()
    {
      // Clears all scans; LastOrDefault of the empty list leaves nothing selected.
      ApplyNewScans(new TSimChinaScan[] {});
      SelectedScan = Scans.LastOrDefault();
    }
  }
}
