/*
 * Extension methods that read an Attr's value either as one converted value or as a typed array,
 * and return the supplied default when the attribute is null.
 */
using System;
using System.Collections;
using System.Linq;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
	 public static class AttrHelper
		{
			public static T GetValue<T>(this Attr attr,T defaultValue)
			{
				if (attr == null) return defaultValue;
				// Convert.ChangeType needs a Value that can be converted to T.
				return (T) Convert.ChangeType(attr.Value, typeof (T));
			}

			/// <summary>
			/// A missing attribute gives an empty array.
			/// </summary>
			public static T[] GetValue<T>(this Attr attr)
			{
				return attr.GetValue(new T[0]);
			}

			public static T[] GetValue<T>(this Attr attr, T[] defaultValue)
			{
				if (Equals(attr, null)) return defaultValue;

				var enumerable = attr.Value as IEnumerable;
				if (enumerable == null) return defaultValue;
				
				// OfType keeps only the elements that already have type T, so a char[] value read
				// as int gives an empty array.
				return enumerable.OfType<T>().ToArray();
			}
		}
}
