/*
 * A DistCommonFraction with no added members, shown by name in the debugger.
 */
using System.Diagnostics;

namespace Welnovel.Analytic31.Combine.Calculations
{
    [DebuggerDisplay("Name={Name}")]
	public class DistGroup : DistCommonFraction
	{
		public DistGroup(string name, string chromUid) : base(name, chromUid)
		{
		}
	}
}
