/*
 * Multi-value converter that turns a graduation level index in values[0] into its display name. It
 * finds the Scheduler as the parent of the SchedulerEvent in values[3], and that Scheduler plus
 * the sample info in values[4] choose the list of level names.
 */
using System;
using System.Globalization;
using System.Linq;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls;

internal class GaduationLevelConverter : MultiConverterBase<GaduationLevelConverter>
{
	public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		_ = values[1];
		_ = values[2];
		Model.Scheduler parent = (values[3] as SchedulerEvent).GetParent<Model.Scheduler>();
		int levelIndex = (int)values[0];
		string[] graduationLevels = GraduationLevelsProvider.GetGraduationLevels((IAnalysisSampleInfo)values[4], parent);
		// An index outside the list falls back to the first name, e.g. 5 or -1 with three names
		// gives graduationLevels[0].
		if (levelIndex >= graduationLevels.Count() || levelIndex < 0)
		{
			return graduationLevels[0];
		}
		return graduationLevels[levelIndex];
	}
}
