/*
 * Stores tune queues as XML files in an AutoTunes folder beside the assembly and lists them for
 * display. Listing first creates the folder with a hidden template file if it is missing, then
 * filters names by ion source and CI presence and translates them. Loading deserializes a file
 * into a list of settings objects and wraps each one in a QueueItem.
 */
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Welnovel.Msd.AutoTune
{
	public static class QueueStorage
	{
		#region Settings

		const string FileExtension = ".xml";
		private static string RootPath { get { return Path.Combine(Path.GetDirectoryName(
			Assembly.GetExecutingAssembly().Location), "AutoTunes"); } }

		/// <summary>
		/// Names starting with a dot, such as the template, are hidden; a template failure is only
		/// logged, and a missing folder yields an empty list.
		/// </summary>
		private static IEnumerable<string> Names
		{ get
		{
			try { CreateTemplate(); }
			catch (Exception ex) { Log.Instance.Error(ex); }
			if (!Directory.Exists(RootPath))
				return Enumerable.Empty<string>();
			return Directory.EnumerateFiles(RootPath, "*" + FileExtension)
				.Select(Path.GetFileNameWithoutExtension).Where(s => !s.StartsWith("."))
				.OrderBy(s => s);
		} } // end of property (Names).

		/// <summary>
		/// Returns a collection of "name - local name" pairs, ordered by name.
		/// </summary>
		/// <param name="ionSource">Ion source to filter names with "#18-2" or "#19-3" suffix.</param>
		public static IEnumerable<KeyValuePair<string, string>> GetNames(FlashIonSource ionSource, bool hasCi)
		{
			var translator = new Translator(Path.Combine(RootPath, ".translation.tab"));
			foreach (var name in Names)
			{
				// Filtering and translation use a lowercased key, while the original file name is
				// returned for loading; for example, "EI #18-2" under Sooic becomes key "ei" and
				// yields ("EI #18-2", translation of "ei").
				var key = name.ToLower();

				// Usual hides every source-specific tune. A specific source shows only its own
				// tunes, and any other value shows all of them.
				switch (ionSource)
				{
					case FlashIonSource.Usual:
						if (key.Contains(" #18-2") || key.Contains(" #19-3")) continue;
						break;
					case FlashIonSource.Sooic:
						if (!key.Contains(" #18-2")) continue;
						break;
					case FlashIonSource.Repeller:
						if (!key.Contains(" #19-3")) continue;
						break;
				}

				key = key.Replace(" #18-2", string.Empty).Replace(" #19-3", string.Empty);

				// Tunes whose key contains "ci+" or "ci-" are dropped when the instrument has no
				// CI.
				if (!hasCi && (key.Contains("ci+") || key.Contains("ci-"))) continue;

				yield return new KeyValuePair<string, string>(name, translator[key]);
			}
		}

		/// <summary>
		/// A null msd lists the Usual-source tunes without CI; if the flash counters cannot be
		/// read, nothing is listed; CI is assumed absent when no diagnostic data is available.
		/// </summary>
		public static IEnumerable<KeyValuePair<string, string>> GetNames(Communication.Msd msd)
		{
			var ionSource = FlashIonSource.Usual; // 0
			var hasCi = false; // without CI
			if (msd != null)
			{
				var counters = msd.Flash.QueryCounters(new VacuumCounters());
				if (counters == null)
					return Enumerable.Empty<KeyValuePair<string, string>>();
				ionSource = counters.Configuration.IonSource;
				var diagnostic = msd.Diagnostic;
				if (diagnostic != null)
					hasCi = diagnostic.Vacuum.Config.HasFlag(DiagnosticReadableVacuumConfig.CiPresent);
			}
			return GetNames(ionSource, hasCi);
		} // end of method.

		#region QueueStorage

		/// <summary>
		/// The serializer reads and writes an ArrayList under root element "AutoTune"; the extra
		/// types list every settings class the list may hold, and a class missing from it would
		/// fail to serialize or deserialize.
		/// </summary>
		private static readonly Lazy<XmlSerializer> XmlSerializer = new Lazy<XmlSerializer>(() =>
		{
			var types = new Type[] { typeof(FreqSettings), typeof(CoeffsSettings), typeof(GainSettings), 
				typeof(ResolutionSettings), typeof(MassSettings), typeof(IonOffsetSettings), typeof(LensSettings), 
				typeof(IonRatioSettings), typeof(ReportSettings), typeof(SetSettings) };
			return new XmlSerializer(typeof(ArrayList), null, types,
				new XmlRootAttribute("AutoTune"), null);
		});

		/// <summary>
		/// Runs only when the folder does not exist yet, so the template is written once and later
		/// edits to it are kept; it holds one instance of each settings class and one LensSettings
		/// per LensSettingsType value.
		/// </summary>
		private static void CreateTemplate()
		{
			if (Directory.Exists(RootPath))
				return;
			/* create directory & template */
			Directory.CreateDirectory(RootPath);
			var list = new ArrayList
			{
				new FreqSettings(),
				new CoeffsSettings(),
				new GainSettings(),
				new ResolutionSettings(),
				new MassSettings(), 
				new IonOffsetSettings(true),
			};
			foreach (var type in Enum.GetValues(typeof(LensSettingsType)))
				list.Add(new LensSettings((LensSettingsType)type));
			list.Add(new IonRatioSettings(true));
			list.Add(new ReportSettings(true));
			list.Add(new SetSettings());
			using (var stream = new FileStream(Path.Combine(RootPath, ".template" + FileExtension),
				FileMode.Create, FileAccess.Write, FileShare.Read))
				XmlSerializer.Value.Serialize(stream, list);
		} // end of method.

		#endregion

		public static ArrayList LoadAsQueueSettings(string nameKey)
		{
			// FileShare.ReadWrite lets a file be loaded while another process has it open for
			// writing; a missing file throws, and a root that is not an ArrayList gives null.
			using (var stream = new FileStream(Path.Combine(RootPath, nameKey + FileExtension),
				FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				return XmlSerializer.Value.Deserialize(stream) as ArrayList;
		}

		public static QueueItem[] LoadAsQueueItems(string nameKey)
		{
			// Each settings object becomes a QueueItem by setting its Settings property through
			// Reflector; results that come back null are dropped, and the order of the file is
			// kept.
			return LoadAsQueueSettings(nameKey).Cast<object>().Select(
				settings => Reflector.CreateAndSetProperty<QueueItem>("Settings", settings)).Where(queueItem => queueItem != null).ToArray();
		} // end of method.

		#endregion
	} // end of class.
} // end of namespace.
