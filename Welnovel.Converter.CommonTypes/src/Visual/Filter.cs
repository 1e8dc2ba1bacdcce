/*
 * Holds one file pattern, such as "*.txt", used to pick listed files.
 */
using System;

namespace Welnovel.Converter.CommonTypes.Visual
{
	public class Filter
	{
		public string Pattern { get; set; }
	}
}
