/*
 * Resolves chromatogram and method file names against a project folder, leaving absolute paths
 * unchanged.
 */
using System.IO;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Profile.Helpers
{
	internal class AnalyticPathConverter : IAnalyticPathConverter
	{
		public string ChromatogramPath(string projectPath , string chromatogramFileName)
		{
			// A relative name such as "run1" is handed to the project to build the full path; a
			// rooted name is returned exactly as given.
			if(!Path.IsPathRooted(chromatogramFileName)) return Project.GetChromatogramFullName(projectPath , chromatogramFileName);
			return chromatogramFileName;
		}

		public string MethodPath(string projectPath , string chromatogramFileName)
		{
			// The argument is resolved as a method file name, although the parameter is named for
			// a chromatogram.
			if(!Path.IsPathRooted(chromatogramFileName)) return Project.GetMethodFullName(projectPath , chromatogramFileName);
			return chromatogramFileName;
		}
	}
}
