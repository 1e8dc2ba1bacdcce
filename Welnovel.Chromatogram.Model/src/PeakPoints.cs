/*
 * The begin, top and end points of a peak, held as TimeResponse values. Replacing any point raises
 * change notifications for that point and for the derived IsNegative. A foreach over an instance
 * yields the three points in that order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Временные точки пика</summary>
    [Serializable]
    [DataContract]
    public class PeakPoints : Item
    {
        internal const string BeginProp = "Begin";
        /// <summary>
        /// The short serialized names B, T and E are what stored data contains, so renaming them
        /// breaks reading that data.
        /// </summary>
        [DataMember(Name = "B")]
        private TimeResponse _begin;
        
        /// <summary>Начало</summary>
        public TimeResponse Begin
        {
            // Never returns null: the point is created on first read and adopted without
            // notification, and assigning null stores a new empty point.
            get { return _begin ?? (_begin = SetProperty(new TimeResponse())); }
            set { SetProperty(ref _begin, value ?? new TimeResponse(), BeginProp, IsNegativeProp); }
        }

        public const string TopProp = "Top";
        [DataMember(Name = "T")]
        private TimeResponse _top;
        
        /// <summary>Вершина</summary>
        public TimeResponse Top
        {
            get { return _top ?? (_top = SetProperty(new TimeResponse())); }
            set { SetProperty(ref _top, value ?? new TimeResponse(), TopProp, IsNegativeProp); }
        }

        internal const string EndProp = "End";
        [DataMember(Name = "E")]
        private TimeResponse _end;
        
        /// <summary>Конец</summary>
        public TimeResponse End
        {
            get { return _end ?? (_end = SetProperty(new TimeResponse())); }
            set { SetProperty(ref _end, value ?? new TimeResponse(), EndProp, IsNegativeProp); }
        }

        /// <summary>
        /// IsNegative compares Top.Response with the value Line.X2Y returns for the Begin and End
        /// points at Top.Time. Changing Time or Response inside an existing point raises no
        /// IsNegative notification from this class.
        /// </summary>
        internal const string IsNegativeProp = "IsNegative";

        /// <summary>Пик                     
        /// лежит в припаде.</summary>
        public bool IsNegative { get { return Line.X2Y(Begin.Time, Begin.Response, End.Time, End.Response, Top.Time) > Top.Response; } }

        /// <summary>Перечисляет значения свойств Begin, Top, End</summary>
        public IEnumerator<TimeResponse> GetEnumerator()
        {
            // Reading the properties creates any missing point, so enumeration always yields three
            // non-null values.
            yield return Begin;
            yield return Top;
            yield return End;
        }
    }
}
