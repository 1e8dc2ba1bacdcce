/*
 * An event element, written as "event" with an id attribute and typed child elements for
 * injection, sensor, event type, time and value.
 */
using System;

namespace Welnovel.Converter.CommonTypes
{
    public abstract class EventBase : NativeElementBase
    {
        protected override string ClassName
        {
            get { return "event"; }
        }

        [WritableAs("id")]
        public string Id { get; set; }

        [Writable("injection_id", "string")]
        public string InjectionId { get; set; }

        [Writable("sensor_id", "string")]
        public string SensorId { get; set; }

        [Writable("sensor_name", "string")]
        public string SensorName { get; set; }

        [Writable("event_type", "i4")]
        public int EventType { get; set; }

        /// <summary>
        /// r8 properties must stay double? or SetValue throws; a null value is written as an empty
        /// element and read back as null.
        /// </summary>
        [Writable("event_time", "r8")]
        public double? EventTime { get; set; }

        [Writable("event_value", "r8")]
        public double? EventValue { get; set; }
    }
}
