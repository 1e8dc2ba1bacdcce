/*
 * Pairs a master results table in group mode with a detail table. Choosing a row in the master
 * fills the detail with that group's peaks, taken from the chromatogram bound through this
 * control's DataContext. SetDataGridProps gives both grids their ids and storage, and persists the
 * splitter width.
 */
using System;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls
{
  public partial class ResultGroupTable : System.Windows.Controls.UserControl
  {
    /// <summary>
    /// Follows the chromatogram reached from DataContext; ShowDetail reads its current value.
    /// </summary>
    private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();

    public ResultGroupTable()
    {
      this.InitializeComponent();
      this.resultMaster.IsShowGroup = true;
      // Clearing the SelectedItem binding leaves the master's selection to the SelectionChanged
      // event wired below.
      this.resultMaster.PermanentHideColumns("Peak.Name", "Peak.Points.Top.Time", "Channel.Name", "Peak.Retention.Time.Percent", "Calculation.Amplitude").ClearSelectedItemBinding();
      // A local null stops the detail from inheriting this control's DataContext, so its rows come
      // only from ShowDetail.
      this.resultDetail.DataContext = null;
      this.resultDetail.PermanentHideColumns("Calculation.Amplitude");
      this.resultMaster.SelectionChanged += new System.Action<object, ResultPeak>(this.ShowDetail);
    }

    private void ShowDetail(object sender, ResultPeak resultPeak)
    {
      // Replaces the detail rows with the group peaks of the selected result, looked up in the
      // current chromatogram.
      this.resultDetail.Items = Utils.GetGroupPeaks(this._chromatogramBind.Chromatogram, resultPeak);
    }

    /// <summary>
    /// Gives each grid its own id, made from id plus "_master" or "_detail". Returns this for
    /// chaining.
    /// </summary>
    public ResultGroupTable SetDataGridProps(string id, StorageType storage)
    {
      this.resultMaster.SetDataGridProps(id + "_master", Properties.Resources.ResultGroupTable_SetDataGridProps_Результат_по_группам, storage);
      this.resultDetail.SetDataGridProps(id + "_detail", Properties.Resources.ResultGroupTable_SetDataGridProps_Детали_группы, storage);
      (storage == StorageType.Project ? Storage.ProjectStorage : Storage.UniversalStorage).Register(id + "_groupSplitterPosition", (Func<object>) (() => (object) StoreGridLength.ToDouble(this.storedColumn.Width)), (Action<object>) (a => this.storedColumn.Width = StoreGridLength.FromDouble((double) a)));
      return this;
    }

    private void UserControlDataContextChanged(
      object sender,
      System.Windows.DependencyPropertyChangedEventArgs e)
    {
      object dataContext = this.DataContext;
      // A null DataContext is ignored, so the previous chromatogram stays bound.
      if (dataContext == null)
        return;
      this._chromatogramBind.Bind(dataContext);
    }
  }
}
