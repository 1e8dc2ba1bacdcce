/*
 * Shows the view's active 3D channel as a surface chart. The converted grid is cached in _data3D.
 * Channel changes and ReceiveWeakEvent clear the cache, and ReRender rebuilds it whenever the
 * control is visible or becomes visible. ReRender first tries the MSD data conversion and falls
 * back to the active channel when that yields null. A right click without a drag opens a context
 * menu with a copy-to-clipboard command.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Welnovel.A4MSD.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.CommonClasses.UI;
using static Welnovel.Analytic31.CommonClasses.Utils;
using Welnovel.Analytic31.UserControls;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.UI.Chart3D;
using Welnovel.UI.Chart3D.Model;

namespace Welnovel.Analytic31.ViewModel.UserControls
{
  /// <summary>
  ///   Interaction logic for Chart3D.xaml
  /// </summary>
  public partial class Chart3D
  {
    private IAnalytic31View _view;
    private readonly Active3DChannelBind _active3DChannelBind = new Active3DChannelBind();

    public Chart3D()
    {
      InitializeComponent();
      CreateCommands();
      _active3DChannelBind.Changed += Active3DChannelBindChanged;
      IsVisibleChanged += Chart3DIsVisibleChanged;
    }

    private void Active3DChannelBindChanged(object value, string path)
    {
      _data3D = null;

      if (IsVisible)
        ReRender();
    }

    public IAnalytic31View View
    {
      get { return _view; }
      // Each assignment calls Subscribe, which binds the channel tracker to the new view.
      set
      {
        _view = value;
        Subscribe();
      }
    }

    private void Subscribe()
    {
      _active3DChannelBind.Bind(View);
    }

    private void Chart3DIsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      if (IsVisible)
        ReRender();
    }

    /// <summary>
    /// Stays at (-1,-1) until the first mouse-down; it is compared with the release point to tell a
    /// right click from a drag.
    /// </summary>
    private Point startPoint = new Point(-1, -1);
    private Data3D _data3D;

    private void ReRender()
    {
      try
      {
        // A cached grid means nothing changed since the last render, so the rebuild is skipped;
        // callers clear _data3D to force one.
        if (_data3D != null) return;

        var msdData = View.MSDData as IMSData;

        Data3D data3D = null;

        if (msdData != null)
          data3D = ToData3D(msdData, 256);

        if (data3D == null)
        {
          FixChannel3D channel = View.Active3DChannel;
          data3D = ToData3D(channel, 256);
        }
        _data3D = data3D;

        // The text block stands in for the chart until the deferred GUI call assigns the new data
        // and swaps the visibility back.
        SetupVisibility(false);
        GuiUtils.BeginInvoke(
          () =>
            {
              chart3D.Data3D = data3D;
              SetupVisibility(true);
            }, 100);
      }
      catch (Exception e)
      {
        StaticLog.Log(e);
      }
    }

    public Data3D ToData3D(IMSData msdData, int size)
    {
      return null;
    }

    /// <summary>
    /// Reduces the channel's flat response list, read as consecutive scans of CountPerScan values,
    /// to a grid. Each cell keeps the value of largest magnitude, and the grid is then divided by
    /// the larger of the peak and 50.
    /// </summary>
    public Data3D ToData3D(FixChannel3D channel3D, int size)
    {
      var data = new float[size, size];

      var countOnScan = channel3D.CountPerScan;
      // Integer division, so trailing values that do not fill a whole scan are not counted.
      var countScan = channel3D.Data.Count / countOnScan;

      // If either dimension has fewer points than size, the grid shrinks to the smaller of the
      // two. Example: 100 values per scan and 300 scans with size 256 give size 100.
      if (countOnScan < size || countScan < size)
        size = Math.Min(countOnScan, countScan);

      // These factors scale source indices to grid indices. Example: 512 values per scan with size
      // 256 give dCol 0.5, so column 511 rounds to 256 and is clamped to 255.
      var dCol = size / (double)countOnScan;
      var dScan = size / (double)countScan;

      var colIndex = 0;
      var scanIndex = 0;

      var maxResponse = float.NegativeInfinity;
      var minResponse = float.PositiveInfinity;

      var curScan = 0;

      if (channel3D.Data.Count > 0)
      {
        foreach (var response in channel3D.Data)
        {
          if (colIndex >= countOnScan)
          {
            colIndex = 0;
            scanIndex++;

            // Scans are scaled the same way; once the grid row reaches size, the remaining scans
            // are ignored.
            curScan = (int)Math.Round(scanIndex * dScan, MidpointRounding.AwayFromZero);

            if (curScan >= size)
              break;
          }

          var col = (int)Math.Round(colIndex * dCol, MidpointRounding.AwayFromZero);

          if (col >= size)
            col = size - 1;

          var value = response;

          // Keeps whichever of the new and stored values has the larger magnitude, so downsampling
          // keeps peaks of either sign.
          if (Math.Abs(response) < Math.Abs(data[col, curScan]))
            value = data[col, curScan];

          if (value > maxResponse)
            maxResponse = value;

          if (value < minResponse)
            minResponse = value;

          data[col, curScan] = value;

          colIndex++;

        }

        // Dividing by at least 50 keeps weak signals small instead of stretching them to 1.
        // Example: a peak of 20 gives cells of at most 0.4.
        var max = Math.Max(maxResponse, 50f);

        for (int i = 0; i < size; i++)
          for (int j = 0; j < size; j++)
            data[i, j] = data[i, j] / max;

        // Rows span StartScan to EndScan and columns span StartTime to EndTime. The response axis
        // uses the kept values' min and max before normalizing.
        var velocityAxis = new Axis3D(
          Properties.Resources.Chart3D_ToData3D_нм, channel3D.StartScan, channel3D.EndScan);
        var timeAxis = new Axis3D(
          Properties.Resources.Chart3D_ToData3D_мин, channel3D.StartTime, channel3D.EndTime);
        var responseAxis = new Axis3D(
          Properties.Resources.Chart3D_ToData3D_уе, minResponse, maxResponse);

        return new Data3D(size, size, data)
          {
            AxisRow = velocityAxis,
            AxisCol = timeAxis,
            AxisResponse = responseAxis
          };
      }

      // An empty channel gives null, and ReRender then caches and assigns null.
      return null;
    }

    private void SetupVisibility(bool isChartVisible)
    {
      if (isChartVisible)
      {
        chart3D.Visibility = System.Windows.Visibility.Visible;
        txtBlock.Visibility = System.Windows.Visibility.Collapsed;
      }
      else
      {
        chart3D.Visibility = System.Windows.Visibility.Collapsed;
        txtBlock.Visibility = System.Windows.Visibility.Visible;
      }
    }

    /// <summary>
    /// Does the same invalidation as a channel change and returns true.
    /// </summary>
    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      _data3D = null;

      if (IsVisible)
        ReRender();

      return true;
    }

    /// <summary>
    /// Acts only on a right-button release within 2 units of the press point, and only when the
    /// chart itself is the original source.
    /// </summary>
    private void chart3D_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton != MouseButton.Right)
        return;

      var currentP = e.MouseDevice.GetPosition(sender as IInputElement);
      if ((startPoint - currentP).Length > 2)
        return;

      var originalSource = e.OriginalSource;
      e.Handled = originalSource == sender;
      if (!e.Handled) return;

      var menu = UserControlClasses.CreateContextMenu();
      UserControlClasses.CreateMenuItems(menu.Items, CopyToClipboard);
      ContextMenu = menu;
      menu.IsOpen = true;
    }

    private void chart3D_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      startPoint = e.MouseDevice.GetPosition(sender as IInputElement);
    }

    #region Commands

    /// <summary>
    /// The copy command's can-execute predicate always returns true.
    /// </summary>
    private void CreateCommands()
    {
      CopyToClipboard = Analytic31Command.CreateCommand(CopyToClipboardExecuted, arg => true, "CopyIcon", "CopyIcon", Welnovel.Analytic31.UserControls.Properties.Resources.Graph_CreateCommands_Копировать_изображение_в_буфер_обмена);
    }
    public IAnalytic31Command CopyToClipboard { get; private set; }

    private void CopyToClipboardExecuted(object obj)
    {
      UserControlClasses.CopyToClipboard(this);
    }

    #endregion

  }
}
