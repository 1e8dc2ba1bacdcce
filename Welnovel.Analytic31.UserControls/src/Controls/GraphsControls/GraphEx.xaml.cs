/*
 * Wraps one inner chart element named graph, declared in the XAML, and exposes its markers,
 * channels, axis limits, bitmap rendering and update batching through the graph-control and marker
 * interfaces. Its properties and methods forward to that element, so it holds no chart state of
 * its own. The constructor subscribes to the element's marker and property-changed events and
 * re-raises them from this control. Handlers therefore receive the inner element as sender, not
 * this wrapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    /// <summary>
    /// Interaction logic for GraphEx.xaml
    /// </summary>
    public partial class GraphEx : UserControl, IAnalytic31GraphControl, IMarker
    {
        public GraphEx()
        {
            InitializeComponent();
            // The subscriptions come after InitializeComponent because graph is only created
            // there; before that the field is null.
            graph.OnMarker += graph_OnMarker;
            graph.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skips raising when nobody has subscribed; the original sender is passed through
            // unchanged.
            if (PropertyChanged != null)
                PropertyChanged(sender, e);
        }

        void graph_OnMarker(object sender, MarkerEventArgs args)
        {
            // Re-raises the inner marker event with the inner sender and arguments, so subscribers
            // to this control see the same data.
            if (OnMarker != null) OnMarker(sender, args);
        }

        public void BindActiveTriangle(DependencyProperty property, DependencyObject source)
        {
            graph.BindActiveTriangle(property, source);
        }

        public Func<IEnumerable<object>> AdditionCommands
        {
            get
            {
                return graph.AdditionCommands;
            }
            set
            {
                graph.AdditionCommands = value;
            }
        }

        public bool IsSpectrMarker
        {
            get
            {
                return graph.IsSpectrMarker;
            }
            set
            {
                graph.IsSpectrMarker = value;
            }
        }

        public bool IsSingleChannelView
        {
            get { return graph.IsSingleChannelView; }
            set { graph.IsSingleChannelView = value; }
        }

        /// <summary>
        /// Returns this wrapper rather than the inner chart, so a caller can set the delegate and
        /// keep using the result as a GraphEx.
        /// </summary>
        public GraphEx SetCanEditDelegate(Func<string, bool> canEditDelegate)
        {
            graph.SetCanEditDelegate(canEditDelegate);
            return this;
        }

        public event MarkerEvent OnMarker;

        public IEnumerable<INumberAdapter> Marker
        {
            get { return graph.Marker; }
            set { graph.Marker = value; }
        }

        public void Redraw(bool inRecord)
        {
            graph.Redraw(inRecord);
        }

        public void SetMain(bool value)
        {
            graph.SetMain(value);
        }

        /// <summary>
        /// The four limit properties are read-only and report the inner chart's current values on
        /// every read.
        /// </summary>
        public double MaxX
        {
            get { return graph.MaxX; }
        }

        public double MaxY
        {
            get { return graph.MaxY; }
        }

        public double MinX
        {
            get { return graph.MinX; }
        }

        public double MinY
        {
            get { return graph.MinY; }
        }

        public void SetNoiseSubstractionMode(bool flg)
        {
            graph.SetNoiseSubstractionMode(flg);
        }

        public Channel ActiveChannel
        {
            get
            {
                return graph.ActiveChannel;
            }
            set
            {
                graph.ActiveChannel = value;
            }
        }

        public IEnumerable<Channel> VisibleChannels
        {
            get
            {
                return graph.VisibleChannels;
            }
        }

        public System.Drawing.Bitmap RenderAsBitmap(Chromatogram.Model.Chromatogram chromatogram, ProjectSettings projectSettings, ProjectSettingsUI projectSettingsUI)
        {
            return graph.RenderAsBitmap(chromatogram, projectSettings, projectSettingsUI);
        }

        /// <summary>
        /// Asks the inner chart to show peak captions; the sender is not used.
        /// </summary>
        void ButtonMenuMenuItemClick(object sender)
        {
            graph.ShowPeaksCaption();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string Id
        {
            get { return graph.Id; }
            set { graph.Id = value; }
        }

        public bool MSDMode
        {
            get { return graph.MSDMode; }
            set { graph.MSDMode = value; }
        }

        public void BeginUpdate()
        {
            graph.BeginUpdate();
        }

        public void EndUpdate()
        {
            graph.EndUpdate();
        }
    }
}
