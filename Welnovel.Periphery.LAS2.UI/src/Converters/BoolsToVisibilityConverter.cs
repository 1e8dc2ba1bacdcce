using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;

namespace Welnovel.Periphery.LAS2.UI.Converters
{
	/// <summary>
	/// Binding con-/deconversion of a boolean Array and a to string Object
	/// </summary>
	public class BoolsToVisibilityConverter : IMultiValueConverter
	{
        /// <summary>
        /// Binding from bools to visibility. Should be called with booleans array and a parameter delimited by , or .
        /// If the parameter bools match the visibility will be set true.
        /// </summary>
        /// <param name="values">booleans should be inherited from bindings</param>
        /// <param name="targetType">parameter typeof(bool)</param>
        /// <param name="parameter">delimited (,|.) should be same length as values</param>
        /// <param name="culture">from bindings</param>
        /// <returns>Returns visibility</returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A value that is not a bool, such as an unset binding, counts as false.
			var result = new List<bool>(values.Length);
			result.AddRange(values.Select(val => val is bool && (bool)val).Cast<bool>());

			var checkResult = new List<bool>(values.Length);
			string param = parameter as string;

			// Without a parameter every entry is false, so the result is Collapsed, except with no
			// values at all, where All on the empty list gives Visible.
			if (param == null)
				result.All(val => {checkResult.Add(false); return false;});
			else
			{
				// Both ',' and '.' act as separators, so "true,false" and "true.false" mean the
				// same.
				string[] allParams = param.Split(new []{',','.'});
				var checkParams = new List<bool>(allParams.Length);
				foreach (var oneParam in allParams)
				{
					bool checkParam;
					// Text that is not a valid boolean counts as false.
					bool.TryParse(oneParam, out checkParam);
					checkParams.Add(checkParam);
				}

				// The parameter needs at least as many entries as there are values; with fewer,
				// the index is out of range and an exception is thrown. Extra entries are ignored.
				for (int i = 0; i < values.Length; i++)
					checkResult.Add(result[i] == checkParams[i]);

			}
			
			// Visible only when every value matches its expected boolean, for example values
			// {true, false} with "True,False".
			return checkResult.All(value => value) ? Visibility.Visible : Visibility.Collapsed;
		}


		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
