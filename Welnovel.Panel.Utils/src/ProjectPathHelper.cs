/*
 * Maps a stored project path onto the local projects folder. Empty input gives an empty string,
 * relative paths are resolved by the project manager, and rooted paths containing the projects
 * folder's root-free part are rebased onto the local projects folder and normalized.
 */
#region using

using System.IO;
using System.Text.RegularExpressions;

using Welnovel.Chromatogram.Project;
using Welnovel.Chromatogram.Project.Helpers;


#endregion

namespace Welnovel.Panel.Utils
{
    #region ProjectPathHelper
    public static class ProjectPathHelper
    {
        public static string ToActualProjectPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            if (!Path.IsPathRooted(path))
            {
                return ProjectManager.AdjustToProjectsPath(path);
            }

            var head1 = Path.GetPathRoot(Analytic3DataPath.Projects);
            var head2 = Path.GetPathRoot(path);

            // With no root on the projects folder there is nothing to rebase against.
            if (string.IsNullOrEmpty(head1))
            {
                return path;
            }

            // The pattern is the path's own root followed by the root-free projects folder, with
            // backslashes doubled to match literally, so projects D:\Data\Projects and path
            // E:\Data\Projects\A give E:\\(Data\\Projects).
            var rep = new Regex(string.Format("{1}({0})", Analytic3DataPath.Projects.Replace(head1, ""), head2).Replace("\\", "\\\\"));

            var match = rep.Match(path);

            if (!match.Success)
            {
                return path;
            }
            var matchedStr = match.Groups[0].Value;

            // Trailing backslashes are trimmed before converting to a short and then a full
            // project name.
            return ProjectManager.GetFullProjectName(ProjectManager.GetShortProjectName(path.Replace(matchedStr, Analytic3DataPath.Projects).TrimEnd('\\')));
        }
    }
    #endregion
}
