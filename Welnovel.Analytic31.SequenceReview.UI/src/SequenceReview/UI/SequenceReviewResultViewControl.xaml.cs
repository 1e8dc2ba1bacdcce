/*
 * Shows the outcome of a sequence review: components found across a set of chromatograms and, for
 * the selected component, one row of spectrum, peak and extra-ion images per sample. Refresh takes
 * the result from Extension, publishes PackagesEx and Components and picks a selected component.
 * ComponentSelectionChanged then renumbers the intensity and m/z columns, builds bitmaps with
 * CreateImages and lays them out with ShowImages. Click handlers navigate the host view to a file,
 * channel or peak and switch it to single-channel mode. The mode captured when the view first
 * attached is put back when the data context is cleared after such a return.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.UI.Classes;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.SequenceReview.UI.Annotations;
using Welnovel.Analytic31.SequenceReview.UI.Properties;
using Welnovel.Analytic31.SequenceReview.UI.UserControl;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.UI.Chart;
using Brushes = System.Drawing.Brushes;
using Common = Welnovel.Analytic31.CommonClasses.Common;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;

namespace Welnovel.Analytic31.SequenceReview.UI
{
  /// <summary>
  /// user interface presentation of eluted values
  /// </summary>
  public partial class SequenceReviewResultViewControl : INotifyPropertyChanged, IControl
  {
    /// <summary>
    /// Pixel size of every rendered bitmap. The height also drives the scroll step in
    /// GridDetailsSelectionChanged: each image row is height plus its 4-pixel bottom margin from
    /// ShowImages.
    /// </summary>
    private const int width = 250;
    private const int height = 100;

    /// <summary>
    /// Palette for support-ion traces and package channels, without the first default colour.
    /// Indices wrap with modulo, so any number of traces reuses the palette; the main peak is drawn
    /// in black instead.
    /// </summary>
    private readonly Color[] _addColor = DefColors.Colors.Skip(1).ToArray();
    /// <summary>
    /// Only the first non-null IAnalytic31View seen as DataContext; it is kept after the context is
    /// cleared so its mode can be restored.
    /// </summary>
    private IAnalytic31View _view;
    /// <summary>
    /// Single-channel flag of the view at the moment it was first attached.
    /// </summary>
    private bool _storedSingleChannelView;

    /// <summary>
    /// Starts as an empty array, so reading Images before the first build yields no items rather
    /// than null.
    /// </summary>
    private ImageDetail[] _images = new ImageDetail[0];
    /// <summary>
    /// Loaded in Refresh as object and cast in CreateImages; when the cast gives null, default
    /// OnlinePeakFindSettings are used.
    /// </summary>
    private object _projectSettings;

    /// <summary>
    /// Scratch holder reused for every bitmap rendered; each value is turned into a BitmapSource
    /// right after it is drawn.
    /// </summary>
    private Bitmap _bitmap;
    private ObservableCollection<Component> _components;
    private Component _selectedComponent;
    private ObservableCollection<ChromatogramInfo> _chromatograms;
    private ComponentDetail _selectedComponentDetail;
    private ChromatogramPackageEx _selectedPackageEx;
    private List<ChromatogramPackageEx> _packagesEx;

    /// <summary>
    /// Constructor
    /// </summary>
    public SequenceReviewResultViewControl()
    {
      InitializeComponent();
      DataContextChanged += SequenceReviewResultViewControl_DataContextChanged;
    }

    /// <summary>
    /// Only the first view is captured; later non-null contexts are ignored. When the context goes
    /// to null and the captured view reports IsAnalyticReturn, IsSingleChannelView is reset to the
    /// stored value, undoing the single-channel switch made by the navigation handlers below.
    /// </summary>
    private void SequenceReviewResultViewControl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      var newView = DataContext as IAnalytic31View;
      if (newView == null)
      {
        if (_view != null)
        {
          if (_view.IsAnalyticReturn)
          {
            //Restore view mode after return from detail analytic view
            _view.IsSingleChannelView = _storedSingleChannelView;
          }
        }
      }
      else
      {
        if (_view == null)
        {
          _view = newView;
          _storedSingleChannelView = newView.IsSingleChannelView;
        }
      }
    }

    /// <summary>
    /// Should system display a "Create Report" button in analytic view
    /// </summary>
    public bool IsHideReportButton => true;

    /// <summary>
    /// Calculation results 
    /// </summary>
    public SequenceReviewExtension Extension { get; set; }

    /// <summary>
    /// Components of sequence
    /// </summary>
    public ObservableCollection<Component> Components
    {
      get { return _components; }
      set
      {
        _components = value;
        OnPropertyChanged("Components");
      }
    }

    /// <summary>
    /// Selected component of sequence
    /// </summary>
    public Component SelectedComponent
    {
      get { return _selectedComponent; }
      set
      {
        _selectedComponent = value;
        OnPropertyChanged("SelectedComponent");
      }
    }

    /// <summary>
    /// Images of channel
    /// </summary>
    public ImageDetail[] Images
    {
      get { return _images; }
      set
      {
        _images = value;
        OnPropertyChanged("Images");
      }
    }
    /// <summary>
    /// Chromatograms
    /// </summary>
    public ObservableCollection<ChromatogramInfo> Chromatograms
    {
      get { return _chromatograms; }
      set
      {
        _chromatograms = value;
        OnPropertyChanged("Chromatograms");
      }
    }

    /// <summary>
    /// Selected detail component
    /// </summary>
    public ComponentDetail SelectedComponentDetail
    {
      get { return _selectedComponentDetail; }
      set
      {
        _selectedComponentDetail = value;
        OnPropertyChanged("SelectedComponentDetail");
      }
    }

    /// <summary>
    /// Selected chromatogram package
    /// </summary>
    public ChromatogramPackageEx SelectedPackageEx
    {
      get { return _selectedPackageEx; }
      set
      {
        // A non-null package makes the host view open or move to that package's provider string,
        // so choosing a package navigates; assigning null only updates the field and notifies.
        var iAnalytic31View = DataContext as IAnalytic31View;
        _selectedPackageEx = value;
        if (iAnalytic31View != null && _selectedPackageEx != null)
        {
          iAnalytic31View.OpenOrMove(_selectedPackageEx.ProviderString);
        }
        OnPropertyChanged("SelectedPackageEx");
      }
    }
    /// <summary>
    /// Chromatograms packages
    /// </summary>
    public List<ChromatogramPackageEx> PackagesEx
    {
      get { return _packagesEx; }
      set
      {
        _packagesEx = value;
        OnPropertyChanged("PackagesEx");
      }
    }

    /// <summary>
    /// If true result view will has a custom scrolling behaviour
    /// and will be managed by calculation module
    /// </summary>
    public bool CustomScroll => true;

    /// <summary>
    /// Top application control that represent result 
    /// </summary>
    public object UpControl => new GroupProcessSelector((Extension.Result as SequenceReviewResult)?.PackagesEx);

    /// <summary>
    /// Calculate a results and utilize them
    /// </summary>
    public void Refresh()
    {
      // Nothing changes when the result or its package list is missing. PackagesEx is published
      // even when no view is attached, but the component list is only loaded with a view.
      var result = Extension.Result as SequenceReviewResult;
      if (result == null || result.PackagesEx == null)
      {
        return;
      }

      PackagesEx = result.PackagesEx;

      var view = DataContext as IAnalytic31View;
      if (view == null)
      {
        return;
      }

      Cursor = Cursors.AppStarting;

      var currentChromatogram = view.ChromatogramPackage.Chromatogram;
      var currentId = currentChromatogram.Id;

      // Project settings come from the store of the current chromatogram's provider and feed the
      // peak-finding settings used in CreateImages.
      var store = Common.CreateStore(currentChromatogram.Provider);
      _projectSettings = store.GetProjectSettings();

      // The package for the chromatogram open in the view gets the view's own chromatogram
      // instance, so both refer to the same object.
      var packageEx = PackagesEx.FirstOrDefault(p => p.Package.Chromatogram.Id == currentId);
      if (packageEx != null)
      {
        packageEx.Package.Chromatogram = currentChromatogram;
      }

      Components = result.Components;
      if (Components.Count < 1)
      {
        Cursor = Cursors.Arrow;
        return;
      }

      // Prefer the component named like the view's selected peak. Example: selected peak "A" with
      // no component "A" leaves null, and the first component is taken.
      if (view.SelectedPeak != null)
      {
        SelectedComponent = Components.FirstOrDefault(c => c.Name == view.SelectedPeak.Name);
      }

      if (SelectedComponent == null)
      {
        SelectedComponent = Components[0];
      }
    }

    private void GridDetailsSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Scrolls the image panel to the row of the selected grid detail. Example: index 3 gives 3 *
      // (100 + 4) = 312 pixels. The index comes from ComponentDetails order.
      if (SelectedComponentDetail == null || SelectedComponent.ComponentDetails == null)
      {
        return;
      }

      var heihgtOffset = SelectedComponent.ComponentDetails.IndexOf(SelectedComponentDetail) * (height + 4);
      PeakImagesViewer.ScrollToVerticalOffset(heihgtOffset);
    }

    private void ComponentSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      //update header names with retention time
      var component = SelectedComponent;
      if (component == null)
      {
        return;
      }

      // Largest number of MSD identifications over the component's details. The appended 0 keeps
      // Max from throwing on an empty list. Example: counts 2, 5 and 3 give 5.
      var max = component.ComponentDetails.Select(chromatogram => chromatogram.Peak.MsdIdentifications.Count).Concat(new[] { 0 }).Max();
      // Columns are matched by exact header text equal to the intensity resource string.
      var cols = from c in GridDetails.Columns
                 where (string)c.Header == Properties.Resources.SequenceIntensity
                 select c;
      var index = 0;
      foreach (var col in cols)
      {
        // Headers are numbered from 1. Columns whose zero-based index reaches max are collapsed.
        // Example: with max 2, "Intensity 1" and "Intensity 2" stay and "Intensity 3" is hidden.
        col.Header = string.Format("{0} {1}", col.Header, index + 1);

        if (index >= max)
        {
          col.Visibility = System.Windows.Visibility.Collapsed;
        }
        index++;
      }
      // Same numbering and hiding for the m/z columns.
      var cols2 = from c in GridDetails.Columns
                  where (string)c.Header == "m/z"
                  select c;

      index = 0;
      foreach (var col in cols2)
      {
        col.Header = string.Format("{0} {1}", col.Header, index + 1);
        if (index >= max)
        {
          col.Visibility = System.Windows.Visibility.Collapsed;
        }
        index++;
      }

      Cursor = Cursors.AppStarting;

      // ShowImages reads the Images array that CreateImages assigns, so this order is required.
      CreateImages();
      ShowImages();

      Cursor = Cursors.Arrow;
    }

    // <summary>
    // Create component images
    // </summary>
    private void CreateImages()
    {
      // Works in two passes. First it builds per-ion MSD channels for each detail in parallel.
      // Then it renders the spectrum, main peak and support-ion bitmaps one detail at a time over
      // a shared time window.
      var selectedComponent = SelectedComponent;
      if (selectedComponent == null)
      {
        return;
      }

      var results = new List<ImageDetail>();
      var font = new Font("Segoe UI", 9);
      var settings = _projectSettings as ProjectSettings;
      // Peak-finding settings passed to FindSupportPeak for each support ion.
      var bw = settings != null ? settings.OnlinePeakFindSettings : new OnlinePeakFindSettings();

      // Each iteration uses its own builder and writes only the MsdChannelWrappers of its own
      // detail. Details without MSD data are skipped.
      Parallel.ForEach(selectedComponent.ComponentDetails, component =>
      {
        var msdData = component.MsdData;
        if (msdData == null)
        {
          return;
        }

        // 2 when UseTik is set, else 1; passed to every rule as a short.
        var numScanInClassicMode = msdData.Settings.TSimChinaMode.UseTik ? 2 : 1;

        var builder = new MSDChannelBuilder();
        // The scan is found by peak name. It needs at least two masses, one main and one or more
        // support, or the detail gets no new wrappers here.
        var scan = msdData.Settings.TSimChinaMode.Scans.FirstOrDefault(a => a.Name == component.PeakName);
        if (scan == null || scan.Masses.Length <= 1)
        {
          return;
        }

        // Window of ±0.1 around the retention time, multiplied by 60 for scan enumeration.
        // Example: RetTime 5.0 gives 4.9 to 5.1, enumerated as 294 to 306.
        var start = (float)(component.RetTime - 0.1);
        var stop = (float)(component.RetTime + 0.1);
        var masses = scan.Masses.ToArray();
        // One rule per mass, in scan order; each uses a 0.1 window and no support masses.
        var rules = scan.Masses.Select(mass => new ChinaRule(new ChinaComponent(mass)
        {
          Name = component.PeakName,
          RetentionTime = component.RetTime,
          WindowWidth = 0.1,
          SupportMass = new double[0]
        }, mass, new double[0], (short)numScanInClassicMode)).ToList();

        builder.Init(rules.Cast<BuilderRule>().ToArray());
        builder.ProcessAll(msdData.EnumerateScansByTime(start * 60, stop * 60));

        var msdChannelWrappers = new List<MsdChannelWrapper>();

        lock (msdChannelWrappers)
        {
          // Channels are paired with masses by position, so wrapper 0 holds the first mass, which
          // is later treated as the main ion.
          var channels = builder.GetChannels(true).ToArray();
          msdChannelWrappers.AddRange(channels.Select((t, i) => new MsdChannelWrapper { MsdChannel = t, Mass = masses[i] }));
          component.MsdChannelWrappers = msdChannelWrappers.ToArray();
        }
      });

      // Common x-range for all peak images: earliest peak begin minus 0.02 to latest end plus
      // 0.02, or 0 to 0 when no detail has points. Example: begins 4.90 and 4.95, ends 5.10 and
      // 5.05 give 4.88 to 5.12.
      var componentsAvailable = selectedComponent.ComponentDetails.Where(c => c.Peak.Points != null);

      var startTime = componentsAvailable.Any() ? componentsAvailable.Min(p => p.Peak.Points.Begin.Time) - 0.02 : 0;
      var endTime = componentsAvailable.Any() ? componentsAvailable.Max(p => p.Peak.Points.End.Time) + 0.02 : 0;

      var timeStamp = new[] { startTime, endTime };
      // Image rows follow detail Number, not collection order.
      var componentDetails = selectedComponent.ComponentDetails.OrderBy(c => c.Number);
      foreach (var componentDetail in componentDetails)
      {
        // A null spectrum bitmap yields a null source, which ShowImages skips.
        _bitmap = Channel2BitmapConverter.GetSpectrumBitmap(
          componentDetail.MsdData,
          componentDetail.Channel,
          componentDetail.PeakName,
          width,
          height);

        var bitmapSource = _bitmap != null
          ? Imaging.CreateBitmapSourceFromHBitmap(
                                    _bitmap.GetHbitmap(),
                                    IntPtr.Zero,
                                    Int32Rect.Empty,
                                    BitmapSizeOptions.FromEmptyOptions())
          : null;

        // Main peak drawn in black over the shared window.
        _bitmap = Channel2BitmapConverter.GetPeakBitmap(
          componentDetail.Channel,
          componentDetail.PeakName,
          width,
          height,
          Colors.Black,
          timeStamp);

        if (componentDetail.MsdChannelWrappers != null && _bitmap != null)
        {
          var refGraph = Graphics.FromImage(_bitmap);
          // Labels the first wrapper's mass with no decimals, e.g. 91.04 gives "m/z = 91". An
          // empty wrapper array draws an empty string. The text is drawn at (24, 6).
          var strMz = (componentDetail.MsdChannelWrappers.Length == 0) ? "" : string.Format("m/z = {0:F0}", componentDetail.MsdChannelWrappers[0].Mass);
          refGraph.DrawString(strMz, font, Brushes.Black, 24, 6);
        }

        var peakImage = _bitmap != null
              ? Imaging.CreateBitmapSourceFromHBitmap(
                                        _bitmap.GetHbitmap(),
                                        IntPtr.Zero,
                                        Int32Rect.Empty,
                                        BitmapSizeOptions.FromEmptyOptions())
              : null;


        var imageSources = new List<ImageSource>();

        if (componentDetail.MsdChannelWrappers != null)
        {
          var index = 0;

          // Skip(1) leaves out the main ion already drawn above. Support ions take palette colours
          // in turn, starting at palette index 0.
          foreach (var supportChannel in componentDetail.MsdChannelWrappers.Skip(1))
          {
            var color = _addColor[index++ % _addColor.Length];

            var retTime = componentDetail.RetTime;
            // A temporary channel that holds the detail's main peak, owned by the detail's
            // chromatogram and sharing its markers, is what FindSupportPeak searches for the peak
            // on this ion trace near the retention time.
            var channel = GetChannel(supportChannel.MsdChannel, componentDetail.Peak);
            ((IOwned2)channel).SetOwner(componentDetail.Chromatogram);
            channel.Markers = componentDetail.Channel.Markers;

            var supportPeak = MSDComponentsV2.FindSupportPeak(bw, componentDetail.Chromatogram, channel, componentDetail.Peak, supportChannel.Mass, retTime);
            // The support peak is renamed to the detail's peak name so GetPeakBitmap finds it in a
            // second temporary channel that holds only this peak.
            supportPeak.Name = componentDetail.PeakName;
            var ch = GetChannel(supportChannel.MsdChannel, supportPeak);

            _bitmap = Channel2BitmapConverter.GetPeakBitmap(ch, componentDetail.PeakName, width, height, color, timeStamp);

            if (componentDetail.MsdChannelWrappers != null && _bitmap != null)
            {
              var refGraph = Graphics.FromImage(_bitmap);
              var strMz = string.Format("m/z = {0:F0}", supportChannel.Mass);
              refGraph.DrawString(strMz, font, Brushes.Black, 24, 6);
            }

            var imageSource = _bitmap != null ? Imaging.CreateBitmapSourceFromHBitmap(
              _bitmap.GetHbitmap(),
              IntPtr.Zero,
              Int32Rect.Empty,
              BitmapSizeOptions.FromEmptyOptions()) : null;

            // Only rendered images are kept, so IonImages can be shorter than the number of
            // support ions.
            if (imageSource != null)
            {
              imageSources.Add(imageSource);
            }
          }
        }

        results.Add(new ImageDetail
        {
          PeakImage = peakImage,
          SpectrImage = bitmapSource,
          IonImages = imageSources.ToArray(),
          Component = componentDetail
        });
      }

      // Assigned once at the end, so bindings see a single change.
      Images = results.ToArray();
    }

    private void ShowImages()
    {
      //update images
      var panel = PeakImagesPanel;
      // Rebuilds the panel from scratch. Each ImageDetail becomes one WrapPanel with a "#Number"
      // label, then the spectrum, peak and ion images, each skipped when null. Tag holds the
      // detail's file for the click handler. The 4-pixel bottom margin is the one assumed by the
      // scroll offset.
      panel.Children.Clear();

      foreach (var component in Images)
      {
        var wrapPanel = new WrapPanel
        {
          Tag = component.Component.File,
          Margin = new System.Windows.Thickness(0, 0, 0, 4),
          Children =
          {
            new TextBlock
            {
              Text = $"#{component.Component.Number}",
              Margin = new System.Windows.Thickness(0, 0, 4, 0),
              VerticalAlignment = System.Windows.VerticalAlignment.Top
            }
          }
        };

        if (component.SpectrImage != null)
        {
          wrapPanel.Children.Add(new Image
          {
            Source = component.SpectrImage,
            Width = component.SpectrImage.Width,
            Height = component.SpectrImage.Height,
            Margin = new System.Windows.Thickness(0, 0, 4, 0)
          });
        }

        if (component.PeakImage != null)
        {
          wrapPanel.Children.Add(new Image
          {
            Source = component.PeakImage,
            Width = component.PeakImage.Width,
            Height = component.PeakImage.Height,
            Margin = new System.Windows.Thickness(0, 0, 4, 0)
          });
        }

        if (component.IonImages != null && component.IonImages.Length != 0)
        {
          foreach (var ionImage in component.IonImages)
          {
            wrapPanel.Children.Add(new Image
            {
              Source = ionImage,
              Width = ionImage.Width,
              Height = ionImage.Height,
              Margin = new System.Windows.Thickness(0, 0, 4, 0)
            });
          }
        }

        wrapPanel.MouseDown += ImagesPanelOnMouseDown;
        panel.Children.Add(wrapPanel);
      }
    }

    /// <summary>
    /// Wraps an MSD channel's frequency, start time and Y values in a channel named "Temp" whose
    /// only peak is the given one, so the bitmap converter and FindSupportPeak can work on a single
    /// ion trace.
    /// </summary>
    private static Channel GetChannel(MSDChannel msdChannel, Peak peak)
    {
      var channel = new Channel
      {
        Name = "Temp",
        Samples = new Samples
        {
          Frequency = msdChannel.Freq,
          StartTime = msdChannel.StartTime,
          Data = msdChannel.Y
        },
        Peaks = new Peaks
        {
          peak
        }
      };
      return channel;
    }

    /// <summary>
    /// Opens the file stored in the Tag of the clicked image row.
    /// </summary>
    private void ImagesPanelOnMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      //open file in analytics
      var element = (WrapPanel)sender;
      if (element == null)
      {
        return;
      }

      var file = element.Tag.ToString();
      OpenAnalyticView(file);
    }

    /// <summary>
    /// Double-clicking a grid row opens that row's file.
    /// </summary>
    private void GridDetailsMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (SelectedComponentDetail == null)
      {
        return;
      }

      var file = SelectedComponentDetail.File;
      OpenAnalyticView(file);
    }

    /// <summary>
    /// Needs a selected component, a GUI view and a detail whose channel name equals the
    /// component's Detector. It asks the view to open the file. After loading, it looks up the
    /// detector channel in the newly loaded package, or uses the detail's channel when there is no
    /// package.
    /// </summary>
    private void OpenAnalyticView(string file)
    {
      var selectedComponent = SelectedComponent;
      var view = DataContext as IAnalytic31ViewGui;
      if (selectedComponent == null || view == null)
      {
        return;
      }
      var componentDetail = selectedComponent.ComponentDetails.FirstOrDefault(c => c.Channel.Name == selectedComponent.Detector);
      if (componentDetail == null)
      {
        return;
      }

      view.OpenOrMove(file);
      //continue after chromatogram will be load

      view.ContinueAfterLoad(
        () =>
        {
          var channel = view.ChromatogramPackage != null ? view.ChromatogramPackage.Chromatogram.Channels.FirstOrDefault(c => c.Name == selectedComponent.Detector) : componentDetail.Channel;
          if (channel == null)
          {
            return;
          }
          // MSD data decides the mode: Processing when present, Information otherwise.
          var isMsdDataExist = componentDetail.MsdData != null;
          Thread.Sleep(300);
          // View changes run through GuiUtils.BeginInvoke. They switch to single-channel mode and
          // select the peak named like the component, or null when the channel has none.
          GuiUtils.BeginInvoke(() =>
          {
            view.IsSingleChannelView = true;
            view.ViewType = isMsdDataExist ? ViewType.Processing : ViewType.Information;
            view.SelectedPeak = channel.Peaks.FirstOrDefault(p => p.Name == selectedComponent.Name);
          });
        }, false);
    }

    /// <summary>
    /// Fills the second panel with one 250×100 image per peak of every integrable channel in the
    /// selected package, each with the peak name below it.
    /// </summary>
    private void PackageExSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      Cursor = Cursors.AppStarting;

      var panel = AllPeaksImagesPanel;
      var children = panel.Children;
      children.Clear();

      var packageEx = SelectedPackageEx;
      if (packageEx == null)
      {
        return;
      }

      var view = DataContext as IAnalytic31View;
      if (view == null)
      {
        return;
      }

      var i = 0;
      // Colours go per channel, not per peak: the first integrable channel uses palette entry 0
      // for all its peaks.
      foreach (var channel in packageEx.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
      {
        var color = _addColor[i++ % _addColor.Length];

        foreach (var peak in channel.Peaks)
        {
          _bitmap = Channel2BitmapConverter.GetPeakBitmap(channel, peak.Name, width, height, color);

          var bitmapSource = _bitmap != null
              ? Imaging.CreateBitmapSourceFromHBitmap(
                                        _bitmap.GetHbitmap(),
                                        IntPtr.Zero,
                                        Int32Rect.Empty,
                                        BitmapSizeOptions.FromEmptyOptions())
              : null;

          var image = new Image
          {
            Margin = new System.Windows.Thickness(2),
            Width = width,
            Height = height,
            Source = bitmapSource,
            Tag = string.Format("{0};{1}", channel.Name, peak.Name)
          };
          image.PreviewMouseDown += ImageOnPreviewMouseDown;

          var panelText = new TextBlock
          {
            Text = peak.Name,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            Margin = new System.Windows.Thickness(0, 2, 0, 8)
          };

          var stackPanel = new StackPanel();
          stackPanel.Children.Add(image);
          stackPanel.Children.Add(panelText);
          children.Add(stackPanel);
        }
      }

      Cursor = Cursors.Arrow;
    }

    private void ImageOnPreviewMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      //open channel and select peak
      var image = (Image)sender;
      // Example: "UV;Peak1" gives channel "UV" and peak "Peak1". Fewer than two parts ends here,
      // and parts beyond the second are ignored.
      var parameters = image.Tag.ToString().Split(';');

      if (parameters.Length < 2)
      {
        return;
      }

      var view = DataContext as IAnalytic31View;
      if (view == null)
      {
        return;
      }
      Thread.Sleep(200);

      var package = view.ChromatogramPackage;
      if (package == null)
      {
        return;
      }

      // Lookup is by name in the package currently loaded in the view, not in the clicked package.
      // A missing channel changes nothing.
      var channel = package.Chromatogram.Channels.FirstOrDefault(c => c.Name == parameters[0]);
      if (channel == null)
      {
        return;
      }

      var peak = channel.Peaks.FirstOrDefault(p => p.Name == parameters[1]);
      if (peak != null)
      {
        view.SelectedPeak = peak;
      }

      // Once the channel is found, the view switches to single-channel Processing even when no
      // peak matched.
      view.IsSingleChannelView = true;
      view.ViewType = ViewType.Processing;
    }

    /// <summary>
    /// Right click only. It builds a context menu for the clicked column, attaches it to the grid
    /// and opens it at once.
    /// </summary>
    private void GridDetailsOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton != MouseButton.Right)
      {
        //skip all actions that is not right click
        return;
      }

      var dataGrid = sender as System.Windows.Controls.DataGrid;
      var result = dataGrid.CreateDefaultDataGridContextMenu(VisualHelper.FindDataGridColumn(e.OriginalSource as System.Windows.UIElement));
      GridDetails.ContextMenu = result;
      result.IsOpen = true;
    }

    /// <summary>
    /// Event for <see cref="INotifyPropertyChanged"/> protocol support
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The handler is copied to a local first, so a subscriber removed between the null check and
    /// the call cannot cause a null invocation.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
