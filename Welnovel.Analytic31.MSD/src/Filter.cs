/*
 * Filter types answer whether a value matches: one integer by exact equality, or an inclusive
 * double or integer range. Each overload of IsFiltered returns true when the value is kept by the
 * filter.
 */
using System.ComponentModel;
using System.Globalization;
using Welnovel.A4MSD.Data;

namespace Welnovel.Analytic31.MSD
{
	public abstract class Filter
	{
		#region Methods

		public abstract bool IsFiltered(double value);

		public abstract bool IsFiltered(int value);

		#endregion
	}

	public class SingleIntFilter : Filter
	{
		private readonly int _value;
		#region Properties

		public int Value
		{
			get { return _value; }
		}

		#endregion

		#region Constructors

		public SingleIntFilter(int value)
		{
			_value = value;
		}

		#endregion

		#region Methods

		public override bool IsFiltered(double value)
		{
			// The int is widened to double, so only a fractional-free equal value matches, e.g. 5
			// matches 5.0 but not 5.1.
			return _value == value;
		}

		public override bool IsFiltered(int value)
		{
			return _value == value;
		}

		public override string ToString()
		{
			return _value.ToString(CultureInfo.InvariantCulture);
		}
		#endregion
	}

	public class RangeFilter:Filter
	{
		#region Private Fields
		private readonly double _min;
		private readonly double _max;
		#endregion

		#region Constructors

		public RangeFilter(double min,double max)
		{
			_min = min;
			_max = max;
		}

		#endregion

		#region Methods

		public override bool IsFiltered(double value)
		{
			// Both bounds are inclusive: RangeFilter(2, 4) keeps 2, 3.5 and 4 but not 4.01.
			return _min<=value && value<= _max;
		}

		public override bool IsFiltered(int value)
		{
			return _min <= value && value <= _max;
		}

		#endregion
	}

	public class RangeIntFilter : Filter
	{
		#region Private Fields

		private readonly int _min;
		private int _max;

		#endregion

		#region Properties

		/// <summary>
		/// Only the upper bound can change after construction; the lower bound stays fixed.
		/// </summary>
		public int Max
		{
			get { return _max; }
			set { _max = value; }
		}
		#endregion

		#region Constructors

		public RangeIntFilter(int min, int max)
		{
			_min = min;
			_max = max;
		}

		#endregion

		#region Methods

		public override bool IsFiltered(double value)
		{
			// Compares the double against the integer bounds, so RangeIntFilter(5, 10) keeps 10.0
			// but not 10.5.
			return _min <= value && value <= _max;
		}

		public override bool IsFiltered(int value)
		{
			return _min <= value && value <= _max;
		}

		[Localizable(false)]
		public override string ToString()
		{
			// Renders as "min - max", e.g. "5 - 10".
			return string.Format("{0} - {1}", _min, _max);
		}

		#endregion
	}
}
