/*
 * A View is one axis window, stored as Minimum and Range, with Maximum derived from them; it
 * raises change notifications. ViewHelper maps between pixel positions along a control dimension
 * and values in a View, inverted for screen y. ViewExtension changes a View for wheel zoom about
 * the cursor and for zoom to a dragged span. Setting Range or Minimum also reports Maximum,
 * because Maximum is computed from both.
 */
using System;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.UI.Chart
{
	[Serializable]
	public class View : NotifyPropertyChanged 
    {
		internal const string RangeProp = "Range";
        private double _range = 100;
		public double Range
		{
		    get
		    {
		        return _range;
		    }
		    set
		    {
                SetProperty(ref _range, value, RangeProp, MaximumProp);
		    }
		}

		internal const string MinimumProp = "Minimum";
		private double _minimum;
		public double Minimum
		{
			get { return _minimum; }
            set { SetProperty (ref _minimum, value, MinimumProp, MaximumProp); }
		}

	    internal const string MaximumProp = "Maximum";
	    /// <summary>
	    /// Maximum is not stored. Setting it changes Range and keeps Minimum, so when both ends
	    /// move, Minimum must be set first.
	    /// </summary>
	    public double Maximum
		{
			get { return Minimum + Range; }
		    set
		    {
		        Range = value - Minimum;
		    }
		}

		public bool InRange(double value)
		{
			return Minimum <= value && value <= Maximum;
		}

		/// <summary>
		/// Gives a window with non-positive Range a usable span: Minimum 0 becomes 0..100, Minimum
		/// -30 becomes -30..0, and Minimum 40 becomes 0..40. The last case changes two properties
		/// between BeginInit and EndInit.
		/// </summary>
		public void Fix()
		{
			if (Range > 0)
				return;
			if (Minimum == 0)
				Range = 100;
			else if (Minimum < 0)
				Range = -Minimum;
			else
			{
				BeginInit();
				Range = Minimum;
				Minimum = 0;
				EndInit();
			}
		}

		/// <returns>The normalized value, which can be out of range [0 ~ 1]</returns>
		public double Normalize(double value)
		{
			// For example, with Minimum 10 and Range 20, value 15 gives 0.25; a zero Range gives
			// an infinite or NaN result.
			return (value - Minimum)/Range;
		}
	}

	public class ViewHelper 
    {
		private View _view;
		public View View 
        {
			get { return _view; }
			// Never null: null is replaced by a default 0..100 View.
			set { _view = value ?? new View(); }
		}
		private readonly Func<double> _size;
		public double Size { get { return _size(); } }
		public bool Inverse { get; private set; }

		/// <summary>
		/// Example: size 200 and view 0..100 map pixel 50 to 25, or to 75 when inverted, because
		/// pixel 0 then stands for Maximum. A non-positive size gives NaN.
		/// </summary>
		public double PointToValue(double point, View view = null)
		{
		    if (view == null)
		        view = View;
		    var size = Size;
			if (size <= 0)
				return double.NaN;
			return Inverse ? 
			    view.Maximum - point*view.Range / size : 
			    view.Minimum + point*view.Range / size;
		}

		public Func<double, double> PointToValueDelegate(View view = null)
		{
            if (view == null)
                view = View;
            var size = Size;
			if (size <= 0)
                return point => double.NaN;
			// Same mapping as PointToValue, but the scale and end value are captured now, so later
			// changes to the View or size are not seen by the returned function.
			var multiplier = view.Range / size;
			if (Inverse)
			{
				var maximum = view.Maximum;
				return point => maximum - point*multiplier;
			}
			var minimum = view.Minimum;
			return point => minimum + point*multiplier;
		}

		public double ValueToPoint (double value, View view = null)
		{
            if (view == null)
                view = View;
            // Inverse of PointToValue; a non-positive Range gives NaN because there is no scale to
            // divide by.
            if (view.Range <= 0)
				return double.NaN;
			return Inverse ? 
			    (view.Maximum - value) * Size / view.Range : 
			    (value - view.Minimum) * Size / view.Range;
		}

		public Func<double, double> ValueToPointDelegate(View view = null)
		{
            if (view == null)
                view = View;
            if (view.Range <= 0)
                return value => double.NaN;
			var multiplier = Size / view.Range;
			if (Inverse)
			{
				var maximum = view.Maximum;
				return value => (maximum - value)*multiplier;
			}
			var minimum = view.Minimum;
			return value => (value - minimum)*multiplier;
		}

		public bool InSize(double point)
		{
			return 0 <= point && point <= Size;
		}

		public ViewHelper (Func<double> size, bool inverse = false)
		{
			View = null;
			_size = size;
			Inverse = inverse;
		}
	}

	internal static class ViewExtension 
    {
		public static void OnMouseWheel(this ViewHelper helper, double point, int delta, View view = null)
		{
            if (view == null)
                view = helper.View;
		    // oldPt is the cursor value's fraction of the window, and Minimum shifts so that
		    // fraction stays put. For example, 0..100 with the cursor at 25 (0.25) zoomed in gives
		    // Range 50 and Minimum 12.5, so 25 is still a quarter of the way along. A negative
		    // delta zooms out.
		    var old = view.Range;
            var oldPt = (helper.PointToValue(point, view) - view.Minimum) / old;
			view.BeginInit();
			view.Range *= (delta < 0 ? Plot.ZoomFactor : (1.0 / Plot.ZoomFactor));
			view.Minimum += (old - view.Range) * oldPt;
			view.EndInit();
		}

		public static void OnMouseRect(this ViewHelper helper, double point1, double point2, View view = null)
		{
            if (view == null)
                view = helper.View;
            var loc1 = helper.PointToValue(point1, view);
			var loc2 = helper.PointToValue(point2, view);
			// Pixels may come in either order. Minimum is set before Maximum because Maximum's
			// setter computes Range from the current Minimum.
			view.BeginInit();
			view.Minimum = Math.Min(loc1, loc2);
			view.Maximum = Math.Max(loc1, loc2);
			view.EndInit();
		}
	}
}
