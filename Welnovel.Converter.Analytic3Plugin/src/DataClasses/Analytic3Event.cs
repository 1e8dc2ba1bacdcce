/*
 * Moves one marker between a native event and a channel of the model chromatogram. SelfToNative
 * adds a Marker to the channel whose name equals SensorName, or else to the first channel.
 * SelfFromNative fills the event from a ChannelMarker pair produced by Analytic3Events. Both
 * return null, so no child element receives a parent result, and both log any exception instead of
 * throwing.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;
using System.Linq;
using System;
using Welnovel.Chromatogram.Recognition.Process;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    /// <summary>
    /// Pairs a marker with the channel holding it, since the event needs the channel name as
    /// SensorName.
    /// </summary>
    class ChannelMarker
    {
        public Channel Channel { get; set; }
        public Marker Marker { get; set; }
    }

    public class Analytic3Event : EventBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                var chromatogram = parentResult as Chromatogram.Model.Chromatogram;
                if (chromatogram == null) return null;

                var channel = chromatogram.Channels.FirstOrDefault(ch => String.Equals(ch.Name, SensorName)) ??
                              chromatogram.Channels.FirstOrDefault();

                if (channel == null) return null;

                // A missing time or value becomes 0, and the type is stored as the EventType
                // member name, which SelfFromNative parses back.
                Marker marker = new Marker { Time = EventTime ?? 0, 
                            Value = EventValue ?? 0,
                            Type = ((EventType)EventType).ToString()
                        };

                channel.Markers.Add(marker);
               
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{48FB47FF-D28E-4468-9B7D-80C192ED9422}", false);
            }
            return null;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                var channelMarker = parentResult as ChannelMarker;
                if (channelMarker == null) return null;

                // Each read gets a new braced GUID as Id, so reading the same chromatogram twice
                // gives different ids.
                Id = Guid.NewGuid().ToString("B");
                SensorName = channelMarker.Channel.Name;
                EventTime = channelMarker.Marker.Time;
                EventValue = channelMarker.Marker.Value;

                EventType enType;
                // A marker type that names no EventType member leaves enType at its default, so
                // EventType becomes 0.
                Enum.TryParse(channelMarker.Marker.Type, out enType);
                EventType = (int)enType;
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{009903CC-A0AF-4344-8FB5-AEE705960A67}", false);
            }
            return null;
        }
    }
}
