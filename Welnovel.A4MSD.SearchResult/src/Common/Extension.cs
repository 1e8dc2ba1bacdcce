/*
 * Defines a read-only two-coordinate point, a settable point that implements it, and a labelled
 * spectrum point built on that. It also defines a generic clamp that orders its bounds first, so
 * they can be passed in either order. TriangleSettings uses the clamp to keep its percentages
 * between 0 and 100.
 */
using System;

using Welnovel.A4MSD.SearchResult.Utils;

namespace Welnovel.A4MSD.SearchResult.Common
{
   public interface IPointD
   {
      double X { get; }
      double Y { get; }
   }

   public class PointD : IPointD
   {
      public double X { get; set; }
      public double Y { get; set; }

      public PointD(double xVal, double yVal)
      {
         X = xVal;
         Y = yVal;
      }
      public override string ToString()
      {
         return string.Format("{0} {1}", X, Y);
      }
   }

   public class SpectrPoint : PointD
   {
      public string Label { get; set; }
      public SpectrPoint(double x, double y)
         : base(x, y)
      { }
   }


   public static class Extension
   {
      /// <summary>
      /// Swaps min and max unless max is strictly greater, so equal bounds are swapped with no
      /// effect.
      /// </summary>
      static void MakeMinMax<T>(ref T min, ref T max) where T: IComparable
      {
         if (max.CompareTo(min) > 0) return;

         var t = min; //swap
         min = max;
         max = t;
      }

      /// <summary>
      /// Example: 7.MakeInRange(5, 1) reorders the bounds to 1..5 and returns 5. Each comparison
      /// calls CompareTo on the value or a bound.
      /// </summary>
      public static T MakeInRange<T>(this T value, T min, T max) where T: IComparable
      {
         MakeMinMax(ref min, ref max);
         if (value.CompareTo(min) < 0) return min;
         if (value.CompareTo(max) > 0) return max;
         return value;
      }
   }
}
