/*
 * Presents the classic mode's segments as SegmentViewModels and keeps one of them selected. Every
 * add, remove or reset writes a new segment array, sorted by BeginTime, into the model and
 * rebuilds all wrappers, after which the selection is matched again against the new instances.
 * Each wrapper reports its property changes back here. A BeginTime edit re-sorts the wrapper array
 * and keeps the edited segment selected.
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
    public class ClassicViewModel : BaseViewModel
    {
        private readonly MSConfig _config;
        private readonly ClassicMode _;
        private SegmentViewModel[] _segments;
        public const string SelectedSegmentStr = "SelectedSegment";
        private SegmentViewModel _selectedSegment;
        public const string SelectedIndexStr = "SelectedIndex";
        /// <summary>
        /// Scan settings handed to every segment wrapper; segments read the ionisation type from
        /// them for their defaults.
        /// </summary>
        private readonly IScanSettings _gs;

        public ClassicViewModel(ClassicMode classicMode, MSConfig config, IScanSettings gs)
        {
            _config = config;
            _ = classicMode;
            _gs = gs;
            CreateSegments();
            SelectLast();
        }

        public void CheckAll()
        {
            foreach (var segment in Segments)
                segment.CheckAll();
        }

        private void CreateSegments()
        {
            Segments = _.Segments.Select(a => new SegmentViewModel(a, _config, _gs, NewViewPropertyChanged)).ToArray();
        }

        private void NewViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only begin-time edits affect the order; selecting the sender again keeps the
            // selection and SelectedIndex on the edited segment after it moves.
            if (e.PropertyName == "BeginTime")
            {
                Segments = Segments.OrderBy(a => a.BeginTime).ToArray();
                SelectSegment(sender as SegmentViewModel);
            }
        }

        public SegmentViewModel[] Segments
        {
            get
            {
                return _segments;
            }
            private set
            {
                _segments = value;
                OnPropertyChanged("Segments");
            }
        }

        public SegmentViewModel SelectedSegment
        {
            get
            {
                return _selectedSegment;
            }
            set
            {
                // Null is ignored, so this setter never sets the selection to null; SelectedIndex
                // follows the position in the current array.
                if (value == null)
                    return;
                _selectedSegment = value;
                SelectedIndex = Segments.IndexOf(value);
                OnPropertyChanged(SelectedSegmentStr, SelectedIndexStr);
            }
        }

        public int SelectedIndex { get; private set; }

        public int RegistrationType
        {
            get
            {
                return _.RegistrationType;
            }
            set
            {
                _.RegistrationType = value;
                OnPropertyChanged("RegistrationType");
            }
        }

        public void AddSegment()
        {
            Segment newSegment = MSDSettingsHelper.DefaultSegment();
            var selIndex = Segments.IndexOf(SelectedSegment);
            // When the selected segment has a successor, the new one starts midway between them:
            // begin times 0 and 10 with the first selected give 5. Otherwise it starts one unit
            // after the last segment.
            if (selIndex.InRange(0, Segments.Length - 2))
                newSegment.BeginTime = (Segments[selIndex].BeginTime + Segments[selIndex + 1].BeginTime) / 2;
            else
                newSegment.BeginTime = Segments.Last().BeginTime + 1;
            ApplyNewList(_.Segments.AddToCollection(newSegment));
            SelectSegment(Segments.First(a => a.Segment == newSegment));
        }

        public void RemoveSegment()
        {
            // The last remaining segment cannot be removed. After a removal, the segment nearest
            // the removed begin time is selected.
            if (Segments.Length > 1)
            {
                var time = SelectedSegment.BeginTime;
                ApplyNewList(_.Segments.RemoveFromCollection(SelectedSegment.Segment));
                SelectMin(time);
            }
        }

        public void Default()
        {
            ApplyNewList(new[] { MSDSettingsHelper.DefaultSegment() });
            SelectLast();
        }

        private void ApplyNewList(IEnumerable<Segment> list)
        {
            // Sorting here keeps the model array ordered by begin time.
            _.Segments = (from a in list
                          orderby a.BeginTime
                          select a).ToArray();
            CreateSegments();
        }

        private void SelectLast()
        {
            SelectSegment(Segments.LastOrDefault());
        }

        private void SelectMin(double time)
        {
            // Ties go to the later segment because of <=. Removing 5 from 0, 5, 10 leaves 0 and
            // 10, both 5 away, and 10 is chosen.
            SegmentViewModel res = null;
            foreach (var segment in Segments)
                if (res == null)
                    res = segment;
                else
                    res = Math.Abs(segment.BeginTime - time) <= Math.Abs(res.BeginTime - time) ? segment : res;
            SelectSegment(res);
        }

        private void SelectSegment(SegmentViewModel segmentViewModel)
        {
            // Clearing and notifying first makes bound controls drop the old selection, so
            // assigning a rebuilt wrapper or the same wrapper is still seen as a change.
            _selectedSegment = null;
            OnPropertyChanged(SelectedSegmentStr);
            SelectedSegment = segmentViewModel;
        }
    }
}
