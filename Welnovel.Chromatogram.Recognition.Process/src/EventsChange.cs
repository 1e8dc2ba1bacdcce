/*
 * Turns a set of markers plus integration settings into changes over time, one per parameter, for
 * the recognition process to read. Numeric event types become SteppedChange values built with the
 * matching setting. Width becomes a LinearChange anchored at the start and end times. The "2Time"
 * types become boolean on/off changes built from time ranges. Every property is filled once in the
 * constructor and has only a private setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
namespace Welnovel.Chromatogram.Recognition.Process {
    class EventsChange {
        public LinearChange Width { get; private set; }
        public SteppedChange<double> Threshold { get; private set; }
        public SteppedChange<double> Asymmetry { get; private set; }
        public SteppedChange<double> Plateau { get; private set; }
        public SteppedChange<double> Base { get; private set; }
        public SteppedChange<double> Rider { get; private set; }
        public SteppedChange<double> MinArea { get; private set; }
        public SteppedChange<double> MinHeight { get; private set; }
        public SteppedChange<double> MinWidth { get; private set; }
        public SteppedChange<bool> Disable { get; private set; }
        public SteppedChange<bool> HorzForward { get; private set; }
        public SteppedChange<bool> HorzBackward { get; private set; }
        public SteppedChange<bool> Single { get; private set; }
        public SteppedChange<bool> Merge { get; private set; }
        public SteppedChange<bool> Valley { get; private set; }
        public SteppedChange<bool> Through { get; private set; }
        /// <summary>
        /// Collects (time, value) pairs for markers of one type. Markers whose Value is null are
        /// dropped.
        /// </summary>
        static IEnumerable<KeyValuePair<double, double>> SelectValues(IEnumerable<Marker> markers, EventType eventType) {
            var markerType = eventType.ToString();
            return from marker in markers
                   where marker.Type == markerType
                   let markerValue = marker.Value
                   where markerValue.HasValue
                   select new KeyValuePair<double, double>(marker.Time, markerValue.Value);
        }
        /// <summary>
        /// Treats each marker of the type as a range from its Time to its Value. Yields one (time,
        /// active) pair for each range edge, in time order.
        /// </summary>
        static IEnumerable<KeyValuePair<double, bool>> SelectRanges(IEnumerable<Marker> markers, EventType eventType) {
            var markerType = eventType.ToString();
            var edges = from marker in markers
                        where marker.Type == markerType
                        let markerValue = marker.Value
                        where markerValue.HasValue
                        select new[] { new KeyValuePair<double, bool>(marker.Time, true), new KeyValuePair<double, bool>(markerValue.Value, false) };
            // The depth counter merges overlapping ranges. For example, [1,5] and [3,8] yield 1
            // true, 3 true, 5 true and 8 false, so the flag stays on from 1 to 8.
            var depth = 0;
            foreach (var pair in edges.SelectMany(pair => pair).OrderBy(pair => pair.Key)) {
                if (pair.Value) {
                    depth++;
                } else {
                    depth--;
                }
                yield return new KeyValuePair<double, bool>(pair.Key, depth > 0);
            }
        }

        public EventsChange(IEnumerable<Marker> markers, ProcessIntegration settings, double startTime, double endTime) {
            // With events disabled, the markers are replaced by an empty array. Every numeric
            // parameter then comes only from settings, and every flag has no edges.
            if (settings.DisableEvents) {
                markers = new Marker[0];
            }

            Width = new LinearChange(SelectValues(markers, EventType.Width), Extrapolation.Const);
            // If no Width marker lies at or before startTime, Width1 is added there. Likewise,
            // Width2 is added at endTime if no marker lies at or after it. With no Width markers,
            // the change holds just these two points.
            if (!Width.Any(pair => pair.Key <= startTime)) {
                Width.Add(startTime, settings.Width1);
            }
            if (!Width.Any(pair => pair.Key >= endTime)) {
                Width.Add(endTime, settings.Width2);
            }

            // Each numeric parameter passes its matching setting as the second constructor
            // argument, alongside that type's marker values.
            Threshold = new SteppedChange<double>(SelectValues(markers, EventType.Threshold), settings.Threshold);
            Asymmetry = new SteppedChange<double>(SelectValues(markers, EventType.Asymmetry), settings.Asymmetry);
            Plateau = new SteppedChange<double>(SelectValues(markers, EventType.Plateau), settings.Plateau);
            Base = new SteppedChange<double>(SelectValues(markers, EventType.Base), settings.Base);
            Rider = new SteppedChange<double>(SelectValues(markers, EventType.Rider), settings.Rider);
            MinArea = new SteppedChange<double>(SelectValues(markers, EventType.MinArea), settings.MinArea);
            MinHeight = new SteppedChange<double>(SelectValues(markers, EventType.MinHeight), settings.MinHeight);
            MinWidth = new SteppedChange<double>(SelectValues(markers, EventType.MinWidth), settings.MinWidth);

            // Each flag is built from the range edges produced by SelectRanges, with false as the
            // second argument.
            Disable = new SteppedChange<bool>(SelectRanges(markers, EventType.Disable2Time), false);
            HorzForward = new SteppedChange<bool>(SelectRanges(markers, EventType.HorzForward2Time), false);
            HorzBackward = new SteppedChange<bool>(SelectRanges(markers, EventType.HorzBackward2Time), false);
            Single = new SteppedChange<bool>(SelectRanges(markers, EventType.Single2Time), false);
            Merge = new SteppedChange<bool>(SelectRanges(markers, EventType.Merge2Time), false);
            Valley = new SteppedChange<bool>(SelectRanges(markers, EventType.Valley2Time), false);
            Through = new SteppedChange<bool>(SelectRanges(markers, EventType.Through2Time), false);
        }
    }
}
