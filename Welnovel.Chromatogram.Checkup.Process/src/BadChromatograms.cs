/*
 * Observable list of chromatogram ids counted toward the defective-chromatogram limit.
 */
using System.Collections.ObjectModel;

namespace Welnovel.Chromatogram.Checkup.Process
{
	public class BadChromatograms : ObservableCollection<string>
	{

	}
}
