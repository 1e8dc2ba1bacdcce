/*
 * Holds the editable settings of one sample in an analysis step and raises change notifications
 * through SetProperty so bound views refresh. When Owner is an AnalysisTask, Analyst and Column
 * read and write the task's values instead of local fields. Setting InstrumentMethod also pushes
 * the value to the first sample info of every other task on the same sync lines. Project and
 * Channels fall back to static defaults while unset. AnalysisTime is recomputed on each read from
 * a resolved instrument method path, and ResetAnalysisTime passes that same path to the helper.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Log;
using Event = Welnovel.Panel.Scheduler.Log.Event;

namespace Welnovel.Panel.Scheduler.Tasks.Analysis
{
    public class AnalysisSampleInfo : NotifyPropertyChanged, IAnalysisSampleInfo, IOwnedItem
    {
        private AnalysisChromatogramPurpose _purpose;
        private string _sampleName;
        private string _samplingPlace;
        private DateTime _samplingDate;
        private string _project;
        private string _method;
        private string _instrumentMethod;
        private string _channels;
        /// <summary>
        /// Volume starts at 1.0, while the other numeric settings start at zero.
        /// </summary>
        private double _volume = 1.0;
        private string _comments;
        private string _analyst;
        private double _dilution;
        private int _calibrationLevel;
        private bool _isSelected;
        private bool _isLastDateMethod;
        /// <summary>
        /// Readonly and XmlIgnore'd, so the list is filled in place and is not serialized.
        /// </summary>
        private readonly ObservableCollection<string> _chromatograms =new ObservableCollection<string>();
        private Event _logEvent;
        private string _column;
        /// <summary>
        /// These are public instance fields, so a change to one of them changes the name raised in
        /// notifications for every later set of that property.
        /// </summary>
        public string InstrumentMethodPropertyName = "InstrumentMethod";
        public string ColumnPropertyName = "Column";
        public string ExtrasPropertyName = "Extras";
        private Extras _extras=new Extras();


        /// <summary>
        /// 未进行分析的项目缺省值从此获得
        /// </summary>
        public static string DefaultProject { get; set; }
        public static string DefaultMethod { get; set; }
        /// <summary>
        /// 未进行分析的通道缺省值从此获得
        /// </summary>
        public static string DefaultChannels { get; set; }

        /// <summary>
        /// Is null when Owner is unset or is not an AnalysisTask; Analyst, Column and AnalysisTime
        /// branch on this.
        /// </summary>
        private AnalysisTask AnalysisTask
        {
            get { return Owner as AnalysisTask; }
        }

        public AnalysisSampleInfo()
        {
        }

        public AnalysisSampleInfo(AnalysisSampleInfo source) : this()
        {
            ObjectCopy.CopyTo(source, this);
        }

        public AnalysisChromatogramPurpose Purpose
        {
            get { return _purpose; }
            set { SetProperty(ref _purpose, value, "Purpose"); }
        }

        public string SampleName
        {
            get { return _sampleName; }
            set { SetProperty(ref _sampleName, value, "SampleName"); }
        }

        public string SamplingPlace
        {
            get { return _samplingPlace; }
            set { SetProperty(ref _samplingPlace, value, "SamplingPlace"); }
        }

        public DateTime SamplingDate
        {
            get { return _samplingDate; }
            set { SetProperty(ref _samplingDate, value, "SamplingDate"); }
        }

        public string Project
        {
            // Only a null field falls back to DefaultProject; the empty string that ProjectShort
            // can assign is returned as is.
            get { return _project ?? DefaultProject; }
            // The value is normalised by ToActualProjectPath before it is stored, and ProjectShort
            // is notified as well because it is derived from Project.
            set { SetProperty(ref _project, Welnovel.Panel.Utils.ProjectPathHelper.ToActualProjectPath(value), "Project", "ProjectShort"); }
        }

        public string ProjectShort
        {
            // Trailing backslashes are trimmed before the short name is looked up, so "proj\" and
            // "proj" resolve alike.
            get { return !string.IsNullOrEmpty(Project) ? ProjectManager.GetShortProjectName(Project.TrimEnd('\\')) : null; }
            set
            {
                try
                {
                    // An empty short name, or any exception while resolving the full name, leaves
                    // Project as "" rather than null, so DefaultProject is no longer used.
                    Project = string.IsNullOrEmpty(value) ? "" : ProjectManager.GetFullProjectName(value);
                }
                catch (Exception)
                {
                    Project = String.Empty;
                }
            }
        }

        public string Method
        {
            get { return _method; }
            // AnalysisTime is notified too, because GetInstrumentMethod falls back to the method
            // name when no instrument method is set.
            set { SetProperty(ref _method, value, "Method", "AnalysisTime" ); }
        }

        public string GetMethodName()
        {
            // With the flag off, Method is returned unchanged; with it on, a Session built from
            // method, project and flag chooses the name.
            return !IsLastDateMethod ? Method : new Session.Session
            {
                AnalyticMethodName = Method,
                AnalyticProjectName = Project,
                IsAnalyticLastMethod = IsLastDateMethod
            }.GetAnalyticMethodName();
        }

        public string InstrumentMethod
        {
            get { return _instrumentMethod; }
            set
            {
                var analysisTask = Owner as AnalysisTask;
                if (analysisTask != null)
                {
                    // Only the owner's sync points that sit on a sync line are visited, and on
                    // each line every point except this one is examined.
                    var points = analysisTask.SyncPoints.Where(sp => sp.SyncLine != null);
                    foreach (var point in points)
                    {
                        foreach (var sp in point.SyncLine.SyncPoints.Where(sp => sp != point).ToArray())
                        {
                            AnalysisTask item = SchedulerElementHelper.GetParent<AnalysisTask>(sp);
                            if (item != null)
                            {
                                // Writing the field directly skips the other sample's setter, so
                                // its sync lines are not walked again and the propagation cannot
                                // recurse.
                                item.SampleInfos[0]._instrumentMethod = value;
                                item.SampleInfos[0].RaisePropertyChanged(new[] { InstrumentMethodPropertyName });
                                item.SampleInfos[0].RaisePropertyChanged(new[] { "AnalysisTime" });
                            }
                        }
                    }
                }
                // The sample's own value is stored last; AnalysisTime is notified because it
                // depends on the instrument method.
                SetProperty(ref _instrumentMethod, value, InstrumentMethodPropertyName, "AnalysisTime");
            }
        }

        public string Channels
        {
            get { return _channels ?? DefaultChannels; }
            set { SetProperty(ref _channels, value, "Channels"); }
        }
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value, "Volume"); }
        }
        public double AnalysisTime
        {
            // Without an owning task, channel 1 is used as the start channel.
            get { return Helpers.AnalysisTimeHelper.GetAnalysisTime(GetInstrumentMethod(), AnalysisTask?.StartChannel??1); }
        }

        private string GetInstrumentMethod()
        {
            //仪器方法为空，则根据IsLastDateMethod属性决定返回的仪器方法
            var instrumentMethod = InstrumentMethod;
            // Example: if InstrumentMethod is empty and Method is "A.mthx", then "A.mthx" (or the
            // Session's choice) is tried, and because no such file exists it is combined with
            // Project by GetMethodFullName.
            if (string.IsNullOrEmpty(instrumentMethod))
                instrumentMethod = GetMethodName();
            if (string.IsNullOrEmpty(instrumentMethod))
                return null;
            return File.Exists(instrumentMethod)
                ? instrumentMethod
                : Welnovel.Chromatogram.Project.Project.GetMethodFullName(Project, instrumentMethod);
        }

        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value, "Comments"); }
        }
        public string Analyst
        {
            // The task's Analyst is read through, so samples owned by one task share a single
            // value.
            get { return AnalysisTask != null ? AnalysisTask.Analyst : _analyst; }
            set
            {
                if (AnalysisTask == null)
                {
                    SetProperty(ref _analyst, value, "Analyst");
                }
                else
                {
                    // SetProperty is bypassed here, so the notification is raised by hand even if
                    // the value did not change.
                    AnalysisTask.Analyst = value;
                    RaisePropertyChanged("Analyst");
                }
            }
        }
        public double Dilution
        {
            get { return _dilution; }
            set { SetProperty(ref _dilution, value, "Dilution"); }
        }
        public int CalibrationLevel
        {
            get { return _calibrationLevel; }
            set { SetProperty(ref _calibrationLevel, value, "CalibrationLevel"); }
        }
        /// <summary>
        /// Tag is not serialized.
        /// </summary>
        [XmlIgnore]
        public object Tag { get; set; }

        public AnalysisSampleInfo SampleInfo
        {
            get { return this; }
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value, "IsSelected"); }
        }

        public bool IsLastDateMethod
        {
            get { return _isLastDateMethod; }
            set
            {
                // The flag is notified first. Turning it on then rewrites Method, which also
                // raises Method and AnalysisTime notifications.
                SetProperty(ref _isLastDateMethod, value, "IsLastDateMethod");
                if (value)
                {
                    if (Method != null)
                    {
                        // Example: Method "C:\m\x.mthx" becomes the decoded OriginalName of "x"
                        // plus ".mthx", so the folder is dropped. Turning the flag off does not
                        // restore the old value.
                        Method = DalreLia.DecodeName(Path.GetFileNameWithoutExtension(Method)).OriginalName + ".mthx";
                    }
                }
            }
        }
        [XmlIgnore]
        [Browsable(false)]
        public ObservableCollection<string> Chromatograms
        {
            get { return _chromatograms; }
        }

        [Browsable(false)]
        [XmlIgnore]
        public object Owner { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public Event LogEvent
        {
            get { return _logEvent; }
            set { SetProperty(ref _logEvent, value, "LogEvent"); }
        }

        public Extras Extras
        {
            get { return _extras; }
            set { SetProperty(ref _extras, value,ExtrasPropertyName); }
        }

        public string Column
        {
            // Like Analyst, Column is read from the owning task and falls back to the local field
            // only when there is no task.
            get { return AnalysisTask != null ? AnalysisTask.Column : _column; }
            set
            {
                if (AnalysisTask == null)
                {
                    SetProperty(ref _column, value, ColumnPropertyName);
                }
                else
                {
                    AnalysisTask.Column = value;
                    RaisePropertyChanged(ColumnPropertyName);
                }
            }
        }

        public void UpdateAll()
        {
            // An empty property name tells bindings that every property has changed.
            RaisePropertyChanged("");
        }

        public void ResetAnalysisTime()
        {
            // Uses the same resolved path as AnalysisTime, which may be null when no method is
            // set.
            Helpers.AnalysisTimeHelper.Reset(GetInstrumentMethod());
        }

        public const string LastUpDateTimePropertyName = "LastUpDateTime";
        /// <summary>
        /// Starts at the time the instance is constructed.
        /// </summary>
        private DateTime _lastUpDateTime=DateTime.Now;
        public DateTime LastUpDateTime
        {
            get { return _lastUpDateTime; }
            set { SetProperty(ref _lastUpDateTime, value, LastUpDateTimePropertyName); }
        }

        public static string CopySettingsPropertyName = "CopySettings";
        public static string CopySettingsIntPropertyName = "CopySettingsInt";
        private int _copySettingsInt;
        [XmlIgnore]
        public SampleInfoCopySettings CopySettings
        {
            // The enum view is XmlIgnore'd and stored as an int, so only CopySettingsInt is
            // serialized.
            get { return (SampleInfoCopySettings) CopySettingsInt; }
            set
            {
                // CopySettingsInt notifies only on change, but CopySettings is raised on every
                // set.
                CopySettingsInt = (int) value;
                RaisePropertyChanged(CopySettingsPropertyName);
            }
        }

        public int CopySettingsInt
        {
            get { return _copySettingsInt; }
            set { SetProperty(ref _copySettingsInt,value,CopySettingsIntPropertyName); }
        }

        public const string CurrentChromatogramPropertyName = "CurrentChromatogram";
        private string _currentChromatogram;

        /// <summary>
        /// Holds a chromatogram name independently of the Chromatograms list; nothing here checks
        /// that it is in that list.
        /// </summary>
        public string CurrentChromatogram
        {
            get { return _currentChromatogram; }
            set { SetProperty(ref _currentChromatogram, value, CurrentChromatogramPropertyName); }
        }
    }
}
