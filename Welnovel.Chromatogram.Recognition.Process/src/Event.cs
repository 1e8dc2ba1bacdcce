/*
 * Wraps a Marker as an integration event, mapping the marker's string Type to the EventType enum
 * and exposing its time, name, value and group. Changes raised by the marker are re-raised by the
 * event, so listeners bound to the event see edits made either way. Setting a new Type also
 * rewrites the marker's name and resets its value to a default for that type.
 */
using System;
using System.ComponentModel;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
namespace Welnovel.Chromatogram.Recognition.Process {
    public class Event : NotifyPropertyChanged, IWrappable<Marker> {
        readonly Marker _marker;

        public Event() :
            this(new Marker()) {
            _marker.Group = "Rennodex.Chromatogram.Recognition.Process";
            // Goes through the Type setter, which normally fills in the name and value as well as
            // the type.
            Type = EventType.Disable2Time;
        }

        public Event(Marker marker) {
            _marker = marker;
            // Each marker notification is forwarded under the same property name.
            _marker.PropertyChanged += (sender, e) => {
                RaisePropertyChanged(e.PropertyName);
            };
        }

        public Marker Wrapped {
            get { return _marker; }
        }

        public double Time {
            get { return _marker.Time; }
            set { _marker.Time = value; }
        }

        public EventType Type {
            get {
                EventType eventType;
                // If the stored string does not parse, TryParse leaves eventType at the enum's
                // zero value, and that value is returned.
                Enum.TryParse(_marker.Type, out eventType);
                return eventType;
            }
            set {
                var newType = value.ToString();
                // An unchanged type returns early, so an existing Value is not overwritten.
                if (_marker.Type == newType) return;

                _marker.Type = newType;
                _marker.Name = TypeDescriptor.GetConverter(value).ConvertToString(value);

                // Defaults are read from a freshly constructed ProcessIntegration. Rider and
                // MinWidth get a fixed 2, and all other types get no value.
                var peak = new ProcessIntegration();
                switch (value) {
                    case EventType.Width:
                        Value = peak.Width1;
                        break;
                    case EventType.Threshold:
                        Value = peak.Threshold;
                        break;
                    case EventType.Asymmetry:
                        Value = peak.Asymmetry;
                        break;
                    case EventType.Plateau:
                        Value = peak.Plateau;
                        break;
                    case EventType.Base:
                        Value = peak.Base;
                        break;
                    case EventType.Rider:
                        Value = 2;
                        break;
                    case EventType.MinWidth:
                        Value = 2;
                        break;
                    default:
                        Value = null;
                        break;
                }
            }
        }

        public string Name {
            get { return _marker.Name; }
        }

        public double? Value {
            get { return _marker.Value; }
            set { _marker.Value = value; }
        }

        public string Group {
            get { return _marker.Group; }
        }
    }
}
