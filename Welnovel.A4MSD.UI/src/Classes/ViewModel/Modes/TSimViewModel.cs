/*
 * Presents a TSimMode to the UI as a list of TSimScanViewModel wrappers, one per scan, together
 * with the selected scan and its index. Adding, removing and resetting scans all replace the
 * mode's Scans array through ApplyNewScans, which rebuilds every wrapper and signals the segment
 * view model. Each wrapper is created with ScanView_PropertyChanged attached, so a change of
 * settings file in any scan also refreshes the segment's default values. CheckAll checks the
 * TikMode part first and then each scan in turn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.UI.Classes.ViewModel.Modes
{
  public class TSimViewModel : BaseViewModel
  {
    private readonly TSimMode _;
    private readonly MSConfig _config;
    private readonly IScanSettings _gs;
    private TSimScanViewModel _selectedScan;
    private int _selectedIndex;
    private TSimScanViewModel[] _scans;

    public TSimViewModel(TSimMode tSimMode, MSConfig config, IScanSettings gs)
    {
      _ = tSimMode;
      _gs = gs;
      _config = config;
      // The segment receives ConverterResult.Default as its source of default values.
      Segment = new BaseSegmentViewModel<TSimMode>(tSimMode, config, ConverterResult.Default);
      
      // CreateViewScans enumerates the scan array, so null becomes an empty array first.
      if (_.Scans == null)
      {
        _.Scans = new TSimScan[0];
      }
      CreateViewScans();
      SelectedScan = Scans.FirstOrDefault();
      TikMode = new TikModeViewModel(tSimMode, config, gs);
    }

    public TikModeViewModel TikMode { get; private set; }

    public double WishScanLength
    {
      get { return _.WishScanLength; }
      set 
      { 
        _.WishScanLength = value;
        OnPropertyChanged("WishScanLength");
      }
    }
    public BaseSegmentViewModel<TSimMode> Segment { get; set; }

    private void CreateViewScans()
    {
      Scans = _.Scans.Select(a => new TSimScanViewModel(a, _config, _gs, ScanView_PropertyChanged)).ToArray();
    }

    /// <summary>
    /// Only a change of settings file matters here, because the segment's default values depend on
    /// it; other scan edits are ignored.
    /// </summary>
    private void ScanView_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == TSimScanViewModel.SettingsIndexStr)
      {
        Segment.CallDefValuesChanged();
      }
    }

    public TSimScanViewModel SelectedScan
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

    public TSimScanViewModel[] Scans
    {
      get { return _scans; }
      set
      {
        _scans = value;

        OnPropertyChanged("Scans");
      }
    }

    private void ApplyNewScans(IEnumerable<TSimScan> scans)
    {
      _.Scans = scans.ToArray();
      CreateViewScans();
      Segment.CallDefValuesChanged();
    }
    
    private void Select(TSimScan scan)
    {
      SelectedScan = Scans.FirstOrDefault(a => a.Scan == scan);
    }

    public void AddScan()
    {
      // Copies the selected scan, or the last one when nothing is selected.
      TSimScan baseScan = SelectedScan != null ? SelectedScan.Scan : _.Scans.LastOrDefault();

      if (baseScan == null)
      {
        // Fallback for an empty list: polarity 1, one elementary scan at mass 50 with width 1 and
        // length 0.1, window 0.5 and no settings id.
        baseScan = new TSimScan()
        {
          PolarityType = 1, 
          ElementaryScans = new[]
          {
              new ElementaryScan()
              {
                  Mass = 50d,
                  MassOrSimWidth = 1,
                  ScanLength = 0.1
              }
          }, 
          RetentionTime = 0, 
          WindowWidth = 0.5,
          SettingsId = null
        };
      }

      var newSimScan = new TSimScan
      {
        RetentionTime = baseScan.RetentionTime,
        WindowWidth = baseScan.WindowWidth,
        PolarityType = baseScan.PolarityType,
        ElementaryScans = UIHelper.Clone(baseScan.ElementaryScans).ToArray(),
        SettingsId = baseScan.SettingsId
      };

      ApplyNewScans(_.Scans.AddToCollection(new[] { newSimScan }));
      // ApplyNewScans rebuilt every wrapper, so the new one is found by its model reference.
      Select(newSimScan);
    }

    public void RemoveScan()
    {
      // Removes the selected scan, then selects the last remaining one, or nothing if the list is
      // now empty.
      ApplyNewScans(Scans.RemoveFromCollection(new[] { SelectedScan }).Select(a => a.Scan));
      SelectedScan = Scans.LastOrDefault();
    }

    public void Default()
    {
      ApplyNewScans(new TSimScan[] { });
      SelectedScan = Scans.LastOrDefault();
    }

    /// <summary>
    /// Checks the TikMode part first, then each scan rebuilds its settings list and validates
    /// itself.
    /// </summary>
    public void CheckAll()
    {
      TikMode.CheckAll();
      TSimScanViewModel[] scans = Scans;
      foreach (TSimScanViewModel scan in scans)
      {
        scan.CheckValues();
      }
    }
  }
}
