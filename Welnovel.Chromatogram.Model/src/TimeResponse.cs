using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Точка сигнала: время и отклик</summary>
    [Serializable]
    [DataContract]
    public class TimeResponse : Item
    {
        internal const string TimeProp = "Time";
        /// <summary>
        /// Stored under the short names T and R, not the field names: renaming the fields keeps
        /// stored points readable, but changing Name does not.
        /// </summary>
        [DataMember(Name = "T")]
        private double _time;

        /// <summary>Время</summary>
        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value, TimeProp); }
        }

        internal const string ResponseProp = "Response";
        [DataMember(Name = "R")]
        private double _response;

        /// <summary>Отклик</summary>
        public double Response
        {
            get { return _response; }
            set { SetProperty(ref _response, value, ResponseProp); }
        }

        public TimeResponse Clone()
        {
            // Both members are doubles, so the copy shares no state with this point.
            return new TimeResponse { Time = Time, Response = Response };
        }

        public override string ToString()
        {
            // The resource format receives Time as {0} and Response as {1}.
            return string.Format(Properties.Resources.TimeResponse_ToString_Time, Time, Response);
        }
    }
}
