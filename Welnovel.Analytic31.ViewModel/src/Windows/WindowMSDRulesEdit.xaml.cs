/*
 * Dialog for editing MSD channel rules and acquisition settings. The title gets a marker when the
 * data is an old version. Both view models share the settings object returned by
 * MSDSettingsUtils.Clone. The rules view model gets the rules definition built for the
 * chromatogram and data, and the settings view model also gets a config derived from those
 * settings. After closing, the caller checks DialogResult and reads Rules.
 */
using System.ComponentModel;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.ChannelBuilder.UI.Classes;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.UI.Classes.ViewModel;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.UserControls.SpecialControls;

namespace Welnovel.Analytic31.ViewModel.Windows
{
  public partial class WindowMSDRulesEdit
  {
    [Localizable(false)]
    public WindowMSDRulesEdit(IMSData data, Chromatogram.Model.Chromatogram chromatogram)
    {
      InitializeComponent();

      if (data.OldVersion)
        Title = string.Format(
          "{0} ({1})", Title,
          Properties.Resources.WindowMSDRulesEdit_WindowMSDRulesEdit_Старая_версия_MSDX);

      A4MSDSettings settings = MSDSettingsUtils.Clone(data.Settings);
      RulesViewModel = new RulesViewModel(MsdWork.GetRulesDefinition(chromatogram, data), settings);
      MSConfig msConfig = MSDSettingsUtils.CreateConfig(settings);
      SettingsView = new A4MSDSettingsViewModel(settings, msConfig);

    }

    public RulesDefinition Rules
    {
      get { return RulesViewModel.Rules; }
    }

    public RulesViewModel RulesViewModel { get; private set; }

    public A4MSDSettingsViewModel SettingsView { get; private set; }

    /// <summary>
    /// Any button other than Ok gives a false result.
    /// </summary>
    private void ButtonGroup_Click(Buttons button)
    {
      DialogResult = button == Buttons.Ok;
      Close();
    }
  }
}
