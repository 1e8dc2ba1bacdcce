/*
 * An immutable interval that defaults to minus and plus infinity, formatted as bracketed text with
 * values rounded to two decimals in invariant culture.
 */
using System;
using System.Globalization;

namespace Welnovel.A4MSD.ChannelBuilder.RangeClasses
{
	public class Range
	{
        /// <summary>
        /// Text shown for a range unbounded at both ends; because it is static and settable,
        /// changing it affects every range.
        /// </summary>
        public static string TICName = "∞";
        private readonly double _start;
	    private readonly double _end;
	    private const string Infinity = "∞";


		public Range()
		{
            _start = double.NegativeInfinity;
            _end = double.PositiveInfinity;
		}

		public Range(double start, double end)
		{
			_start = start;
			_end = end;
		}

		public Range(Range source)
		{
		    _start = source.Start;
		    _end = source.End;
		}

		public double Start { get { return _start; } }
		public double End { get { return _end; } }

		public override string ToString()
		{
			// Any infinite Start is shown as open below whatever its sign; for example, Start
			// negative infinity and End 5 give "(-∞-5]".
			if (double.IsInfinity(Start))
			{
				if (double.IsInfinity(End))
				{
					return TICName;
				}

				return string.Format("(-{0}-{1}]", Infinity, Round(End));
			}
			if (double.IsInfinity(End))
			{
				return string.Format("[{0}-{1})", Round(Start), Infinity);
			}


			return string.Format("[{0}-{1}]", Round(Start), Round(End));
		}

		/// <summary>
		/// Invariant culture keeps a dot as the decimal separator; for example, 99.456 gives
		/// "99.46".
		/// </summary>
		protected string Round(double value)
		{
			return Math.Round(value, 2).ToString(CultureInfo.InvariantCulture);
		}
	}
}
