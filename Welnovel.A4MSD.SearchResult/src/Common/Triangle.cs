/*
 * Gathers peaks of several masses into one spectrum. Each AppendFrom records an IonoPeak, widens
 * MinTime and MaxTime, and stores a (mass, value) point, while the tallest peak seen sets the
 * reference time, bounds, height and mass. Normalize turns the stored points into parallel Masses
 * and Abound arrays scaled to 0..999 against the largest value, then clears the points; SetSpectr
 * does the same from a whole spectrum. Assigning Components or CandidateNumber re-selects
 * Candidate and raises a notification. The point list exists only after the full constructor,
 * SetSpectr or the SourcePoints setter, so AppendFrom needs one of these first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Welnovel.A4MSD.SearchResult.Common
{
   #region Класс Triangle

   [DataContract]
   public class Triangle : BasePropertyChanged
   {
      object _graphObject;
      List<PointD> _sourcePoints;
      List<NISTComponent> _components;
      int _candidateNumber;
      public const string CandidateStr = "Candidate";
      NISTComponent _candidate;

      public Triangle() { }
      /// <summary>
      /// Seeds the reference values from this peak and collapses the time range to its top time.
      /// The nested AppendFrom then sees an equal height, so only the peak and its point are added.
      /// </summary>
      public Triangle(Func<double, double> timeToValue, int mass, MSPoints points, double height)
      {
         _sourcePoints = new List<PointD>();
         var time = points.Top.Time;
         ReperTime = time;
         Left = points.Begin.Time;
         Right = points.End.Time;
         ReperHeight = height;
         ReperMass = mass;
         MinTime = time;
         MaxTime = time;
         AppendFrom(timeToValue, mass, points, height);
      }

      /// <summary>
      /// Moves the reference only to a strictly taller peak, so on a tie the earlier peak keeps it.
      /// Example: heights 5, 8, 8 leave the reference on the second peak.
      /// </summary>
      public void AppendFrom(Func<double, double> timeToValue, int mass, MSPoints points, double height)
      {
         var time = points.Top.Time;
         if (height > ReperHeight)
         {
            ReperHeight = height;
            ReperTime = points.Top.Time;
            Left = points.Begin.Time;
            Right = points.End.Time;
            ReperMass = mass;
         }
         AppendFrom(timeToValue, mass, points);
      }
      [DataMember(Name = "IP")]
      List<IonoPeak> _ionoPeaks = new List<IonoPeak>();

      public List<IonoPeak> IonoPeaks
      {
         get { return _ionoPeaks; }
         // A null assignment becomes an empty list, so Add always has a target.
         set { _ionoPeaks = value ?? new List<IonoPeak>(); }
      }

      public object GraphObject
      {
         get { return _graphObject; }
      }

      /// <summary>
      /// The only way to set GraphObject; the value is not serialized.
      /// </summary>
      public void SetGraphObject(object obj)
      {
         _graphObject = obj;
      }

      /// <summary>
      /// Largest value seen so far; it starts at MinValue so the first point always raises it, and
      /// ClearSourcePoints resets it.
      /// </summary>
      double _max = double.MinValue;
      /// <summary>
      /// Leaves the reference values unchanged; timeToValue maps the peak's top time to the value
      /// stored against its mass.
      /// </summary>
      public void AppendFrom(Func<double, double> timeToValue, int mass, MSPoints points)
      {
         var time = points.Top.Time;
         _ionoPeaks.Add(new IonoPeak { Mass = mass, Points = points });
         MinTime = Math.Min(time, MinTime);
         MaxTime = Math.Max(time, MaxTime);

         var val = timeToValue(time);
         // Пики не пользуются SetSpectr => можно просто добавить:
         _sourcePoints.Add(new PointD(mass, val));
         _max = Math.Max(_max, val);
      }
      /// <summary>
      /// Example: points (73.6, 50) and (44, 100) with a max of 100 sort to mass 44 → 999 and mass
      /// 74 → 499 (499.5 truncated). Masses that round to the same integer stay separate entries.
      /// </summary>
      public void Normalize()
      {
         int count = _sourcePoints.Count;
         uint[] abound = new uint[count],
                masses = new uint[count];

         int i = 0;
         var sortedPoints = from point in _sourcePoints
                            orderby point.X
                            select point;
         foreach (var point in sortedPoints)
         {
            const double scale = 999.0;
            var val = (uint)(scale * (point.Y / _max));
            // Values that scale below 1 truncate to 0 and are left out.
            if (val == 0) continue;

            abound[i] = val;
            masses[i] = (uint)Math.Round(point.X,
                                         MidpointRounding.AwayFromZero);
            i++;
         }
         // Both arrays are trimmed to the kept count together, so Masses and Abound stay the same
         // length.
         if (i != count)
         {
            Array.Resize(ref abound, i);
            Array.Resize(ref masses, i);
         }

         Abound = abound;
         Masses = masses;
         // The points are consumed, so a second Normalize without new points yields empty arrays.
         _sourcePoints.Clear();
      }


      [DataMember(Name = "Max")]
      public double Max
      {
         get { return _max; }
         set { _max = value; }
      }
      public SpectrResultInfo Info { get; set; }


      /// <summary>
      /// Re-selects the candidate here and in CandidateNumber, so the two may be set in either
      /// order.
      /// </summary>
      [DataMember(Name = "Comp")]
      public List<NISTComponent> Components
      {
         get { return _components; }
         set
         {
            _components = value;
            SetupCandidate();
         }
      }

      [DataMember(Name = "C")]
      public int CandidateNumber
      {
         get { return _candidateNumber; }
         set
         {
            _candidateNumber = value;
            SetupCandidate();
         }
      }
      /// <summary>
      /// Does nothing while Components is null; an index past the end gives a null Candidate.
      /// </summary>
      public void SetupCandidate()
      {
         var components = Components;
         if (components == null) return;

         var candidateNumber = _candidateNumber;
         _candidate = candidateNumber < components.Count ?
                                        components[candidateNumber] : null;
         OnPropertyChanged(CandidateStr);
      }

      public NISTComponent Candidate
      {
         get { return _candidate; }
      }


      [DataMember(Name = "M")]
      public uint[] Masses { get; set; }
      [DataMember(Name = "A")]
      public uint[] Abound { get; set; }

      [DataMember(Name = "MinT")]
      public double MinTime { get; set; }
      [DataMember(Name = "MaxT")]
      public double MaxTime { get; set; }

      [DataMember(Name = "RT")]
      public double ReperTime { get; set; }
      [DataMember(Name = "LE")]
      public double Left { get; set; }
      [DataMember(Name = "RI")]
      public double Right { get; set; }

      [DataMember(Name = "RH")]
      public double ReperHeight { get; set; }
      [DataMember(Name = "RM")]
      public int ReperMass { get; set; }
      [DataMember(Name = "RW")]
      public double ReperWidth { get; set; }

      /// <summary>
      /// Shows the min time, the max time and the peak count.
      /// </summary>
      public override string ToString()
      {
         return string.Format("{0} - {1} ({2})", MinTime, MaxTime, _ionoPeaks.Count);
      }

      /// <summary>
      /// Replaces any stored spectrum: it clears the points, the max and the arrays, keeps only
      /// non-negative values, then normalizes. A null sequence leaves empty arrays.
      /// </summary>
      public void SetSpectr(IEnumerable<SpectrPoint> points)
      {
         ClearSourcePoints();
         if (points == null) return;

         foreach (var point in points)
         {
            var val = point.Y;
            if (val < 0d) continue;

            _max = Math.Max(val, _max);
            _sourcePoints.Add(new PointD(point.X, val));
         }
         Normalize();
      }
      public List<PointD> SourcePoints
      {
         get { return _sourcePoints; }
         set { _sourcePoints = value; }
      }

      /// <summary>
      /// Creates the list when an instance from the parameterless constructor or deserialization
      /// has none.
      /// </summary>
      void ClearSourcePoints()
      {
         if (_sourcePoints == null) { _sourcePoints = new List<PointD>(); }
         else { _sourcePoints.Clear(); }

         _max = double.MinValue;
         Abound = new uint[0];
         Masses = new uint[0];
      }

   }

   #endregion
}
