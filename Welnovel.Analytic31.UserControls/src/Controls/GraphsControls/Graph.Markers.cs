/*
 * Ties MSD search result triangles to time labels on the chromatogram plot, and keeps the selected
 * triangle and the selected label in step both ways. Render rebuilds _graph.TimeLabels from the
 * triangles and caches each label on its triangle. Picking a label on the plot sets ActiveTriangle
 * by matching reper time, and setting ActiveTriangle, directly or through the two-way binding,
 * selects the matching label. Label picks map to triangles only after Render has stored a result.
 */
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart;
using System;
using System.Linq;
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.A4MSD.SearchResult;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    partial class Graph
    {
        private bool _msdMode;
        /// <summary>
        /// Result last given to Render; while it is null, a label pick leaves ActiveTriangle
        /// unchanged.
        /// </summary>
        private MSDSearchResult _msdSearchResult;

        private void InitMSDPart()
        {
            SubscribeActiveTimeLabel(true);
        }

        /// <summary>
        /// Binds the given property of source two-way to ActiveTriangle, so a triangle chosen
        /// elsewhere selects its label here, and a label picked here updates source.
        /// </summary>
        public void BindActiveTriangle(System.Windows.DependencyProperty property, System.Windows.DependencyObject source)
        {
            System.Windows.Data.BindingOperations.SetBinding(source, property,
                new System.Windows.Data.Binding("ActiveTriangle")
                    {
                        Source = this,
                        Mode = System.Windows.Data.BindingMode.TwoWay,
                        UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                    });
        }

        #region MSD
        public bool MSDMode
        {
            get { return _msdMode; }
            set { SetupMSDMode(value); }
        }

        private void SetupMSDMode(bool mode)
        {
            _msdMode = mode;
        }

        #region ActiveTriangle DependencyProperty

        [System.ComponentModel.Localizable(false)]
        public static readonly System.Windows.DependencyProperty ActiveTriangleProperty =
            System.Windows.DependencyProperty.Register("ActiveTriangle", typeof(Triangle), typeof(Graph),
                new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(ActiveTrianglePropertyChanged)));

        private static void ActiveTrianglePropertyChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((Graph)d).ActiveTriangleChanged();
        }

        public Triangle ActiveTriangle
        {
            get { return (Triangle)GetValue(ActiveTriangleProperty); }
            set { SetValue(ActiveTriangleProperty, value); }
        }
        #endregion
        #endregion


        #region Markers

        /// <summary>
        /// Removing before adding keeps a marker that was already seen at one handler rather than
        /// two. Markers without PropertyChanged are reported only through the OnMarker call below.
        /// </summary>
        private void MarkerChanged(object sender, EventArgs e)
        {
            var markers = _graph.TimeMarkers;
            if (markers != null)
            {
                foreach (var la in markers)
                {
                    var inotify = la as INotifyPropertyChanged;
                    if (inotify != null)
                    {
                        inotify.PropertyChanged -= PropChangedPropertyChanged;
                        inotify.PropertyChanged += PropChangedPropertyChanged;
                    }
                }
            }
            CallOnMarker();
        }

        private void PropChangedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CallOnMarker();
        }

        public event MarkerEvent OnMarker;

        /// <summary>
        /// The event is copied to a local so a handler removed after the check cannot leave a null
        /// delegate. With no args, the current time markers are sent.
        /// </summary>
        private void CallOnMarker(MarkerEventArgs args = null)
        {
            var a = OnMarker;
            if (a != null)
                a(this, args ?? new MarkerEventArgs(_graph.TimeMarkers));
        }

        #endregion

        /// <summary>
        /// With force false, a triangle keeps the label cached in its GraphObject, so only
        /// triangles without one get a new label. Force true rebuilds all of them.
        /// </summary>
        public void Render(MSDSearchResult msdSearchResult, bool force)
        {
            _msdSearchResult = msdSearchResult;

            var peakCaption = StorageUI.ProjectSettings.PeakCaption;
            var timeLabels = _graph.TimeLabels;
            timeLabels.Clear();

            if (msdSearchResult != null)
            {
                foreach (var t in msdSearchResult.Triangles)
                {
                    var timeLabel = t.GraphObject as TimeLabel;
                    if (force || timeLabel == null)
                    {
                        // Text is null when triangle captions are off, empty when the triangle has
                        // no candidate, and otherwise the candidate name; weight is 0 without a
                        // candidate.
                        var text = peakCaption.ShowTriangleCaption ? (t.Candidate == null ? string.Empty : t.Candidate.Name.Name) : null;
                        var weight = t.Candidate == null ? 0 : t.Candidate.Probability;
                        timeLabel = new TimeLabel { Text = text, Time = t.ReperTime, Weight = weight };
                        t.SetGraphObject(timeLabel);
                    }
                    timeLabels.Add(timeLabel);
                }
            }
            ActiveTriangleChanged();
            _graph.InvalidateVisual();
        }

        private void ActiveTimeLabelChanged(object sender, EventArgs e)
        {
            var t = _graph.ActiveTimeLabel;
            if (t == null)
            {
                ActiveTriangle = null;
                return;
            }
            var msdSearchResult = _msdSearchResult;
            if (msdSearchResult == null)
                return;
            // Setting ActiveTriangle runs ActiveTriangleChanged through the property callback,
            // which sets the plot's label back to the match for this triangle.
            ActiveTriangle = msdSearchResult.Triangles.FirstOrDefault(a => Welnovel.Analytic31.CommonClasses.Utils.IsSame(a.ReperTime, t.Time, Double.Epsilon));
            SubscribeToActiveTriangle();
        }

        private void ActiveTriangleChanged()
        {
            SubscribeToActiveTriangle();
            var timeLabels = _graph.TimeLabels;
            var triangle = ActiveTriangle;
            // With no labels or no triangle, the plot selection is cleared; if a label was
            // selected, ActiveTimeLabelChanged then also sets ActiveTriangle to null.
            if (timeLabels == null || triangle == null)
            {
                _graph.ActiveTimeLabel = null;
                return;
            }
            // The listener is detached while the label is set, so this programmatic change does
            // not run ActiveTimeLabelChanged and loop back into ActiveTriangle.
            SubscribeActiveTimeLabel(false);
            _graph.ActiveTimeLabel = timeLabels.FirstOrDefault(a => Welnovel.Analytic31.CommonClasses.Utils.IsSame(a.Time, triangle.ReperTime, Double.Epsilon));
            SubscribeActiveTimeLabel(true);
        }

        private void SubscribeToActiveTriangle()
        {
            var t = ActiveTriangle;
            if (t == null)
                return;
            // Remove-then-add keeps one handler on a triangle even when this runs again for the
            // same triangle.
            t.PropertyChanged -= ActiveTrianglePropertyChanged;
            t.PropertyChanged += ActiveTrianglePropertyChanged;
        }

        private void ActiveTrianglePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var peakCaption = StorageUI.ProjectSettings.PeakCaption;
            // Only a candidate change is handled. A null candidate, or a triangle whose label is
            // not in TimeLabels, leaves the label untouched.
            if (e.PropertyName == "Candidate")
            {
                var triangle = (Triangle) sender;
                var timeLabels = _graph.TimeLabels;
                var candidate = triangle.Candidate;
                if (timeLabels == null || candidate == null)
                    return;
                var timeLabel = timeLabels.FirstOrDefault(a => a == triangle.GraphObject);
                if (timeLabel == null)
                    return;
                // The label is taken out, updated and added back, so it ends up at the end of
                // TimeLabels; with triangle captions off, its text becomes empty.
                timeLabels.Remove(timeLabel);
                timeLabel.Text = peakCaption.ShowTriangleCaption ? candidate.Name.Name : String.Empty;
                timeLabel.Weight = candidate.Probability;
                timeLabels.Add(timeLabel);
                _graph.InvalidateVisual();
            }
        }

        private void SubscribeActiveTimeLabel(bool value)
        {
            GuiUtils.Subscribe(ChromatogramPlot.ActiveTimeLabelProperty, typeof(ChromatogramPlot), _graph, ActiveTimeLabelChanged, value);
        }
    }
}
