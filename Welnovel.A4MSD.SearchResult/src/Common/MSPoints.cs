/*
 * Stores the begin, top and end time–response points of a peak, and pairs them with a mass in
 * IonoPeak. IonoPeak's Height is the top response above the straight baseline from the begin point
 * to the end point. Line does that straight-line interpolation, either statically from two points
 * or from a stored point and slope fixed at construction.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.A4MSD.SearchResult.Common
{
   #region Класс MSPoints

   /// <summary>
   /// Класс хранит временные точки, нужные для идентификации и расчета.
   /// </summary>
   [Serializable]
   [DataContract]
   public class MSPoints : BasePropertyChanged
   {
      /// <summary>
      /// Creates all three points, so a new instance has no null point until a setter replaces one.
      /// </summary>
      public MSPoints()
      {
         Begin = new MSTimeResponse();
         Top = new MSTimeResponse();
         End = new MSTimeResponse();
      }

      [DataMember(Name = "B")] public MSTimeResponse Begin { get; set; }
      [DataMember(Name = "T")] public MSTimeResponse Top { get; set; }
      [DataMember(Name = "E")] public MSTimeResponse End { get; set; }
   }

   #endregion

   #region Класс MSTimeResponse

   /// <summary>
   /// Класс-пара время-отклик.
   /// </summary>
   [Serializable]
   [DataContract]
   public class MSTimeResponse : BasePropertyChanged
   {
      [DataMember(Name = "T")] public double Time { get; set; }
      [DataMember(Name = "R")] public double Response { get; set; }
   }

   #endregion

   [DataContract]
   public class IonoPeak
   {
      [DataMember(Name = "P")] public MSPoints Points { get; set; }

      [DataMember(Name = "M")] public int Mass { get; set; }

      /// <summary>
      /// Example: begin (1, 10), end (3, 30), top (2, 50) puts the baseline at 20 at time 2, so
      /// Height is 30. Points and all three of its members must be non-null.
      /// </summary>
      public double Height
      {
         get
         {
            return Points.Top.Response - Line.X2Y(Points.Begin.Time, Points.Begin.Response,
                                                   Points.End.Time, Points.End.Response,
                                                   Points.Top.Time);
         }
      }
   }

   class Line
   {
      /// <summary>
      /// A point on the line and its slope, set once by the constructor.
      /// </summary>
      readonly double _x, _y, _k;

      /// <summary>
      /// Slope between the two points; under IEEE division, equal x values give an infinite slope,
      /// or NaN when the y values are also equal.
      /// </summary>
      static double K(double x1, double y1, double x2, double y2)
      {
         return (y2 - y1) / (x2 - x1);
      }

      /// <summary>
      /// Value at x of the line through both points: from (1, 10) with slope 10, x = 2 gives 20.
      /// </summary>
      public static double X2Y(double x1, double y1, double x2, double y2, double x)
      {
         return (x - x1) * K(x1, y1, x2, y2) + y1;
      }

      public double X2Y(double x)
      {
         return (x - _x) * _k + _y;
      }

      /// <summary>
      /// Inverse of X2Y: the x at which the line through both points reaches y.
      /// </summary>
      public static double Y2X(double x1, double y1, double x2, double y2, double y)
      {
         return (y - y1) / K(x1, y1, x2, y2) + x1;
      }

      public double Y2X(double y)
      {
         return (y - _y) / _k + _x;
      }

      public Line(double x1, double y1, double x2, double y2)
      {
         _k = K(x1, y1, x2, y2);
         _x = x1;
         _y = y1;
      }
   }

}
