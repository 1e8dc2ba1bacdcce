/*
 * Holds the CDF export settings for one chromatogram, stored in the process Extras, and derives
 * the output folder and file name from them. Each property reads and writes its entry through
 * ExtraHelper, identified by the running accessor's MethodBase. The file name comes from the
 * active NameParts or from a script, depending on EditorMode. The folder is the project's ".cdf"
 * subfolder or a user folder, optionally nested by analysis date.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.CdfConverter.Process.Helpers;
using Welnovel.Chromatogram.CdfConverter.Process.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Project;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Welnovel.Chromatogram.CdfConverter.Process
{
	public class ToCdfSettings : NotifyPropertyChanged
		{
			private static readonly Extra IsChromatogramInRecordExtra = new Extra { Key = "InRecord" };
			private static readonly Extra RecordMsdFileNameExtra = new Extra { Key = "RecordMSDFileName" };
			protected readonly Extras ProcessExtras;
			protected readonly Extras ChromatogramExtras;
			public readonly Model.Chromatogram Chromatogram;
			private const string CdfExtension = "cdf"; 
			
		public ToCdfSettings(Extras processExtras, Model.Chromatogram chromatogram)
				{
					Chromatogram = chromatogram;
					ProcessExtras = processExtras;
					ChromatogramExtras = chromatogram.Extras;
          // The name parts are saved as a serialized string and rebuilt each time settings are
          // constructed.
          NameParts = Helpers.Serializer.Deserialize<NameParts>(NamePartsStr);
          if(string.IsNullOrEmpty(Script)) Script = ScriptManager.DefaultScript;
          if (NameParts.Items.Count == 0) NameParts.Init();
          // An empty Folder is passed to the setter as null, which stores the project folder path.
          if (string.IsNullOrEmpty(Folder)) Folder = null;
          // The tracker is attached after the defaults are filled in, so the handler reacts only
          // to later edits.
          new ChangeTracker(NameParts).Changed += PartsChanged;

          if (IsCurrentProjectFolder)
            Folder = null;
        }
			
			
			public static string GetChromatogramFileName(Model.Chromatogram chromatogram)
			{
				return ChromatogramFileNameHelper.GetChromatogramFileName(chromatogram);
			}
			
			public static bool IsChromatogramInRecord(Model.Chromatogram chromatogram)
			{
				// Only a boxed true counts; a missing or non-bool value gives false.
				return true.Equals(chromatogram.Extras.Item(IsChromatogramInRecordExtra).Value);
			}
			
			public static string GetRecordMsdFileName(Model.Chromatogram chromatogram)
			{
				return chromatogram.Extras.Item(RecordMsdFileNameExtra).Value as string;
			}

       
        private void PartsChanged(object sender, EventArgs e)
        {
          #region Что если нет активных полей

          // Every change re-serializes the whole list so the saved string matches the current
          // parts.
          NamePartsStr = Helpers.Serializer.Serialize(NameParts);

          RaisePropertyChanged("PreviewName");
          // Only property changes raised by a single NamePart go on to the check below.
          if (!(e is PropertyChangedEventArgs)) return;


          var syncParts = sender as NamePart;
          if(syncParts==null)return;

          if (NameParts
            .Items
            .Where(np => np.Type == NamePartType.SamplingDate || np.Type == NamePartType.ChromatogramNumber)
            .ToArray()
            .Any(np => np.IsActive)) return;

          // If neither the sampling date nor the chromatogram number is active, the first part
          // other than the one just changed, in list order, is switched on.
          var part = NameParts.Items.FirstOrDefault(np => !ReferenceEquals(np, syncParts));
          if (part == null) return;
          part.IsActive = true;
          #endregion
        }



    /// <summary>Шаблон генерации имени</summary>
    public string Script
			{
				get { return ExtraHelper.GetValue(ProcessExtras, MethodBase.GetCurrentMethod(), string.Empty, string.Empty, string.Empty); }
				set 
				{ 
          ExtraHelper.SetValue(ProcessExtras, MethodBase.GetCurrentMethod(), value);
					RaisePropertyChanged("Script");
          RaisePropertyChanged("PreviewName");
        }
			}
			public string Folder
			{
				get 
				{
          // When the project-folder option is on, the stored value is ignored and the folder is
          // computed from the chromatogram's project path.
          return IsCurrentProjectFolder ? GetCurrentProjectFolder(Chromatogram) : ExtraHelper.GetValue(ProcessExtras, MethodBase.GetCurrentMethod(), string.Empty, string.Empty, string.Empty);
				}
				set
				{
          var pf = GetCurrentProjectFolder(Chromatogram);
          
          // A non-empty folder that differs from the project folder (ignoring case) turns the
          // option off. That setter does not write Folder, so the two setters cannot loop.
          if (!string.IsNullOrEmpty(value) && !string.Equals(pf, value, StringComparison.InvariantCultureIgnoreCase))
            IsCurrentProjectFolder = false;

          // A null value is stored as the project folder path.
          ExtraHelper.SetValue(ProcessExtras, MethodBase.GetCurrentMethod(), value ?? pf);
					RaisePropertyChanged("Folder");
				}
			}
		  public bool MakeDateFolder
			{
				get { return ExtraHelper.GetValue(ProcessExtras, MethodBase.GetCurrentMethod(), string.Empty, string.Empty, false); }
				set 
                { ExtraHelper.SetValue(ProcessExtras, MethodBase.GetCurrentMethod(), value);
					RaisePropertyChanged("MakeDateFolder");
				}
			}

      private static string GetCurrentProjectFolder(Model.Chromatogram chromatogram)
      {
        return Path.Combine(ProjectManager.GetProjectPath(GetChromatogramFileName(chromatogram) ?? string.Empty), ".cdf");
      }

      public bool IsCurrentProjectFolder
      {
        get
        {
          // Defaults to true when nothing is stored.
          return ExtraHelper.GetValue(ProcessExtras, MethodBase.GetCurrentMethod(), string.Empty, string.Empty, true);
        }
        set
        {
          // Resets Folder through its setter, which stores the project folder. A null value there
          // does not change this property again.
          if (value)
            Folder = null;
          ExtraHelper.SetValue(ProcessExtras, MethodBase.GetCurrentMethod(), value);
          RaisePropertyChanged("IsCurrentProjectFolder");
        }
      }
			
			public EditorMode EditorMode
			{
				// Defaults to Check, which builds names from NameParts.
				get { return ExtraHelper.GetValue(ProcessExtras, MethodBase.GetCurrentMethod(), string.Empty, string.Empty, Process.EditorMode.Check); }
				set 
                { ExtraHelper.SetValue(ProcessExtras, MethodBase.GetCurrentMethod(), value);
					RaisePropertyChanged("EditorMode");
          RaisePropertyChanged("PreviewName");
        }
			}

      

      private string NamePartsStr
      {
        get { return ExtraHelper.GetValue(ProcessExtras, MethodBase.GetCurrentMethod(), string.Empty, string.Empty, string.Empty); }
        set { ExtraHelper.SetValue(ProcessExtras, MethodBase.GetCurrentMethod(), value); }
      }

      public NameParts NameParts { get; set; }

      public string PreviewName
      {
        get { return GetFileName(Chromatogram); }
      }

      private string GetFileName(Model.Chromatogram chromatogram)
      {
        // Check mode joins the active parts; any other mode expands the Script tokens.
        var name = CorrectFileName(EditorMode == Process.EditorMode.Check ? NameParts.ToString(chromatogram) : ScriptManager.ConvertToFileName(Script, chromatogram));
        return string.Format("{0}.{1}", name, CdfExtension);
      }

      private string CorrectFileName(string source)
      {
        // Removes every invalid file-name character, so "a/b" becomes "ab", before ".cdf" is
        // added.
        return Path.GetInvalidFileNameChars().Aggregate(source, (current, c) => current.Replace(c.ToString(), string.Empty));
      }

      public static bool IsCreationTimeSame(string fileName1, string fileName2)
        {
          var d1 = File.GetCreationTime(fileName1);
          var d2 = File.GetCreationTime(fileName2);
          return d1 == d2;
        }

      public string GetFolder(Model.Chromatogram chromatogram)
      {
        if (!MakeDateFolder) return Folder;
        // Nests the folder by the analysis date as Folder\yyyy\yyyy-MM\yyyy-MM-dd.
        return Path.Combine(Folder, chromatogram.AnalyseDate.Date.ToString("yyyy"), chromatogram.AnalyseDate.Date.ToString("yyyy-MM"), chromatogram.AnalyseDate.Date.ToString("yyyy-MM-dd"));
      }

      public string GetFullPath(Model.Chromatogram chromatogram)
      {
        return Path.Combine(GetFolder(chromatogram), GetFileName(chromatogram));
      }
    }
    
}
