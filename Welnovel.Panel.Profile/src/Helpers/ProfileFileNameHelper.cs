/*
 * Builds the file paths under which profiles are stored in the shared application data folder.
 */
using System;
using System.IO;
using System.Linq;

namespace Welnovel.Panel.Profile.Helpers
{
	internal static class ProfileFileNameHelper
	{
		internal const string ProfileExtension = ".profile";
		internal static readonly string ProfilesFolder = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) ,  @"\Welnovel\Welnovel.Panel.UI\Profiles");

		public static string ProfilesFileName
		{
			get
			{
				// Reading this property creates the profiles folder if it is missing.
				Directory.CreateDirectory(ProfilesFolder);
				return Path.Combine(ProfilesFolder , "PanelProfiles.xml");
			}
		}

		internal static string GetProfileFileName(this Profile profile)
		{
			// A profile named "Lab 1/2" gives "Lab 12.<id>.profile": the id is inserted first,
			// then the characters that are invalid in a file name are stripped from the whole
			// name.
			var fileName = CorrectFileName(string.Format("{0}.{1}" , profile.Name , profile.GetProfileFileId()) + ProfileExtension);
			return Path.Combine(ProfilesFolder , fileName);
		}

		internal static string GetProfileFileId(this Profile profile)
		{
			// The id is written as 32 hex digits without hyphens; an id that is not a GUID makes
			// Guid.Parse throw.
			return Guid.Parse(profile.ProfileId).ToString("N");
		}

		private static string CorrectFileName(string fileName)
		{
			return Path.GetInvalidFileNameChars().Aggregate(fileName , (current, c) => current.Replace(c.ToString() , string.Empty));
		}
	}
}
