/*
 * Shows the integration part of a QualityAnalyseSettings and starts a peak search. Assigning
 * Settings passes its IntegrationSettings to peakSearchSetup, or null when there are no settings.
 * The search button calls SearchPeakDelegate with the current integration settings and a function
 * that always returns false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.SearchResult.Settings;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.SpecialControls.TriangleDetailWindows
{
  /// <summary>
  /// Interaction logic for IntegrationWindow.xaml
  /// </summary>
  public partial class IntegrationWindow
  {
    public IntegrationWindow()
    {
      InitializeComponent();
    }

    private QualityAnalyseSettings _settings;

    public QualityAnalyseSettings Settings
    {
      get { return _settings; }
      set
      {
        // Even reassigning the same object re-applies it to peakSearchSetup.
        _settings = value;
        ApplySettings();

      }
    }

    void ApplySettings()
    {
      peakSearchSetup.Settings = _settings == null ? null : _settings.IntegrationSettings;
    }

    private void BtnSearchPeakClick(object sender, RoutedEventArgs e)
    {
      var action = SearchPeakDelegate;
      // Nothing happens until the host has assigned the delegate and Settings has been set.
      if (action != null && _settings != null)
      {
        action(_settings.IntegrationSettings, () => false);
      }
    }

    /// <summary>
    /// A public field that the hosting code assigns to perform the actual search.
    /// </summary>
    public Action<IntegrationSettings, Func<bool>> SearchPeakDelegate;
  }
}
