/*
 * Keeps an audit journal of edits to a ChromatogramPackage by writing LogEntry records into the
 * package's LogEntries. The static part builds a caption dictionary keyed by type name or
 * "Type.Property". It also holds converter delegates that Init must set before any entry is
 * written, because every Convert method and GetActiveUser throw until then. Each instance
 * subscribes to the package tree through WPF weak event managers, and ReceiveWeakEvent routes each
 * notification by sender type. AddToJournal then filters the change and AddEntry attaches the
 * LogEntry to the nearest journaled owner. OnChanged and the forwarding events report progress to
 * listeners, while Block/UnBlock and the GLP delegate gate all logging driven by notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Analytic31.CommonClasses.Properties;

namespace Welnovel.Analytic31.CommonClasses
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    /// <summary>
    /// Implements IWeakEventListener so that the PropertyChangedEventManager and
    /// CollectionChangedEventManager sources do not keep the journal alive through strong delegate
    /// references; every notification comes in through ReceiveWeakEvent.
    /// </summary>
    public class ChromatogramJournal : IWeakEventListener
    {
        /// <summary>
        /// Placeholder for OldValue/NewValue in rows that have no real before or after value, such
        /// as inserted peaks and markers, deleted points and header rows.
        /// </summary>
        public const String SpecialValue = "\0";
        public const String XmlValue = "<?xml version";

        /// <summary>
        /// A property name that starts with this prefix marks a header row, such as process info or
        /// message info. AddProcessInfo looks for it so that an entry gets at most one such header.
        /// </summary>
        private const String SpecialStart = " ";

        /// <summary>
        /// Filled once by the static constructor. Keys are bare type names or
        /// "TypeName.PropertyName". Dictionary.Add throws on a duplicate key, so adding a duplicate
        /// below would make type initialization fail.
        /// </summary>
        private static readonly Dictionary<string, string> TransDic = new Dictionary<string, string>();
        /// <summary>
        /// Types that get their own journal entry, matched by exact runtime type, so subclasses do
        /// not match. A changed object of any other type is logged as an Update on its nearest
        /// owner of one of these types.
        /// </summary>
        private static readonly Type[] EntryTypes;

        /// <summary>
        /// Set once by Init. Each may be null, and the Convert methods then fall back to ToStringEx
        /// or an empty string.
        /// </summary>
        private static Func<string> _activeUserDelegate;
        private static Converter<object, string> _processToString;
        private static Converter<object, string> _functionToString;
        private static Converter<object, string> _enumToString;
        private static Converter<object, string> _doubleToString;

        /// <summary>
        /// Runs once before first use of the class and defines every caption Translate can return;
        /// any key left out here is shown as "#" plus the key.
        /// </summary>
        static ChromatogramJournal()
        {
            EntryTypes = new[] 
                { typeof (ChromatogramPackage), typeof (Chromatogram),
                  typeof(ProcessQuantitation), typeof(ProcessIntegration), typeof (ProcessIdentification), typeof(ProcessCalibration),
                  typeof(Process),
                  typeof(Channel),
                  typeof(Marker), typeof(Peak) };

            // Captured before ": " is appended further down, so the plain "Process" key keeps the
            // bare caption.
            String processString = Resources.Journal_Process;

            Add("ChromatogramPackage", Resources.Journal_Chromatogram);
            Add("Chromatogram", Resources.Journal_Chromatogram);
            Add("Channel", Resources.Journal_Channel);
            Add("Peak", Resources.Journal_Component);
            Add("Process", processString);
            Add("Marker", Resources.Journal_Event);


            Add("Marker.Name", Resources.Journal_EventType);
            Add("Marker.Time", Resources.Journal_Time);
            Add("Marker.Value", Resources.Journal_Value);

            Add("Process.IsEnabled", Resources.Journal_IsEnabled);


            Add("Chromatogram.Purpose", Resources.Journal_ChromatogramPurpose);
            Add("Chromatogram.Name", Resources.Journal_ChromatogramName);
            Add("Chromatogram.User", Resources.Journal_Operator);
            Add("Chromatogram.IsReject", Resources.Journal_ChromatogramIsReject);
            Add("Chromatogram.Comment", Resources.Journal_ChromatogramComment);
            Add("Chromatogram.AmbientPressure", Resources.Journal_ChromatogramAmbientPressure);
            Add("Chromatogram.AmbientTemperature", Resources.Journal_ChromatogramAmbientTemperature);
            Add("Chromatogram.Channels", Resources.Journal_ChromatogramChannels);
            Add("Chromatogram.GraduationLevelSize", Resources.Journal_ChromatogramGraduationLevelSize);
            Add("Chromatogram.GraduationLevelNumber", Resources.Journal_ChromatogramGraduationLevelNumber);

            Add("UserInfo.Column", Resources.Journal_UserInfoColumn);
            Add("UserInfo.LaboratoryName", Resources.Journal_UserlnfoLaboratoryName);
            Add("UserInfo.ProtocolNumber", Resources.Journal_UserlnfoProtocolNumber);
            Add("UserInfo.ManualAmbientPressure", Resources.Journal_UserlnfoManualAmbientPressure);
            Add("UserInfo.ManualAmbientTemperature", Resources.Journal_UserlnfoManualAmbientTemperature);

            Add("Samples.StartTime", Resources.Journal_SamplesStartTime);
            Add("ChromatogramSample.Dilution", Resources.Journal_ChromatogramSampleDilution);
            Add("ChromatogramSample.Name", Resources.Journal_ChromatogramSampleName);
            Add("ChromatogramSample.SamplingDate", Resources.Journal_ChromatogramSampleSamplingDate);
            Add("ChromatogramSample.SamplingPlace", Resources.Journal_ChromatogramSampleSamplingPlace);
            Add("ChromatogramSample.Volume", Resources.Journal_ChromatogramSampleVolume);
            Add("Volume.Value", Resources.Journal_ChromatogramSampleVolume);
            Add("Volume.Delta", Resources.Journal_ChromatogramSampleVolumeDelta);


            Add("Channel.IsPeakPointsEdited", Resources.Journal_ChannelIsPeakPointsEdited);
            Add("Channel.Peaks", Resources.Journal_ChannelPeaks);

            Add("Peak.Name", Resources.Journal_PeakName);
            Add("Peak.CalibrationFunc", Resources.Journal_PeakCalibrationFunc);
            Add("Peak.Concentration", Resources.Journal_PeakConcentration);
            Add("Peak.Response", Resources.Journal_PeakResponse);
            Add("Peak.Group", Resources.Journal_PeakGroup);
            Add("Peak.Identification", Resources.Journal_PeakIdentification);
            Add("Peak.Standard", Resources.Journal_PeakStandard);
            Add("Peak.IsPointsEdited", Resources.Journal_PeakIsPointsEdited);
            Add("TabularCalibrationFunction.K", Resources.Journal_PeakCalibrationFunc);
            Add("PeakConcentration.MinLimit", Resources.Journal_PeakConcentrationMinLimit);
            Add("PeakConcentration.MaxLimit", Resources.Journal_PeakConcentrationMaxLimit);
            Add("PeakConcentration.Multiplier", Resources.Journal_PeakConcentrationMultiplier);
            Add("PeakConcentration.Unit", Resources.Journal_PeakConcentrationUnit);
            Add("PeakConcentration.Value", Resources.Journal_PeakConcentration);
            Add("PeakConcentration.Delta", Resources.Journal_PeakConcentrationDelta);

            Add("PeakPoints.Begin", Resources.Journal_PeakPointsBegin);
            Add("PeakPoints.Top", Resources.Journal_PeakPointsTop);
            Add("PeakPoints.End", Resources.Journal_PeakPointsEnd);
            Add("Begin.Time", Resources.ChromatogramJournal_ChromatogramJournal_Начало_пика__мин_);
            Add("Top.Time", Resources.ChromatogramJournal_ChromatogramJournal_Вершина_пика__мин_);
            Add("End.Time", Resources.ChromatogramJournal_ChromatogramJournal_Конец_пика__мин_);
            Add("Begin.Response", Resources.ChromatogramJournal_ChromatogramJournal_Начало_пика__отклик_);
            Add("Top.Response", Resources.ChromatogramJournal_ChromatogramJournal_Вершина_пика__отклик_);
            Add("End.Response", Resources.ChromatogramJournal_ChromatogramJournal_Конец_пика__отклик_);

            Add("PeakRetention.BeginTime", Resources.Journal_PeakRetentionBeginTime);
            Add("PeakRetention.EndTime", Resources.Journal_PeakRetentionEndTime);

            Add("Index.Value", Resources.Journal_IndexValue);
            Add("Index.Percent", Resources.Journal_IndexPercent);
            Add("Time.Value", Resources.Journal_TimeValue);
            Add("Time.Percent", Resources.Journal_TimePercent);

            // Adds ten indexed keys for each list. For example, "Doubles.Value3" maps to
            // Journal_DoublesValue followed by "3".
            for (Int32 i = 0; i < 10; i++)
            {
                Add("Doubles.Value" + i, Resources.Journal_DoublesValue + i);
                Add("Strings.Value" + i, Resources.Journal_StringsValue + i);
            }

            // From here on, each process subtype caption reads "<process caption>: <subtype
            // caption>".
            processString += ": ";

            Add("ProcessQuantitation", processString + Resources.Journal_ProcessQuantitation);
            Add("ProcessQuantitation.Basic", Resources.Journal_ProcessQuantitationBasic);
            Add("ProcessQuantitation.Average", Resources.Journal_ProcessQuantitationAverage);
            Add("ProcessQuantitation.Method", Resources.Journal_ProcessQuantitationMethod);
            Add("ProcessQuantitation.Norm", Resources.Journal_ProcessQuantitationNorm);
            Add("ProcessQuantitation.Unknowns", Resources.Journal_ProcessQuantitationProcessUnknowns);

            Add("ProcessCalibration", processString + Resources.Journal_ProcessQuantitation);
            Add("ProcessCalibration.Type", Resources.Journal_ProcessCalibrationMethod);
            Add("ProcessCalibration.SignificanceCheck", Resources.Journal_ProcessCalibrationSignificanceCheck);
            Add("ProcessCalibration.UseDelta", Resources.Journal_ProcessCalibrationUseDelta);
            Add("ProcessCalibration.UseVolume", Resources.Journal_ProcessCalibrationUseVolume);
            Add("ProcessCalibration.UseRelativeInternalStandard", Resources.Journal_ProcessCalibrationUseRelativeInternalStandard);
            Add("ProcessCalibration.UseInverseRelation", Resources.Journal_ProcessCalibrationUseInverseRelation);

            Add("ProcessIntegration", processString + Resources.Journal_ProcessIntegration);
            Add("ProcessIntegration.Asymmetry", Resources.Journal_ProcessIntegrationAsymmetry);
            Add("ProcessIntegration.Base", Resources.Journal_ProcessIntegrationBase);
            Add("ProcessIntegration.DisableEvents", Resources.Journal_ProcessIntegrationDisableEvents);
            Add("ProcessIntegration.MinArea", Resources.Journal_ProcessIntegrationMinArea);
            Add("ProcessIntegration.MinHeight", Resources.Journal_ProcessIntegrationMinHeight);
            Add("ProcessIntegration.MinWidth", Resources.Journal_ProcessIntegrationMinWidth);
            Add("ProcessIntegration.Plateau", Resources.Journal_ProcessIntegrationPlateau);
            Add("ProcessIntegration.Rider", Resources.Journal_ProcessIntegrationRider);
            Add("ProcessIntegration.Template", Resources.Journal_ProcessIntegrationTemplate);
            Add("ProcessIntegration.Threshold", Resources.Journal_ProcessIntegrationThreshold);
            Add("ProcessIntegration.Width1", Resources.Journal_ProcessIntegrationWidth1);
            Add("ProcessIntegration.Width2", Resources.Journal_ProcessIntegrationWidth2);

            Add("ProcessIdentification", processString + Resources.Journal_ProcessIntegration);
            Add("ProcessIdentification.DeadTime", Resources.Journal_ProcessIdentificationDeadTime);
            Add("ProcessIdentification.Index", Resources.Journal_ProcessIdentificationIndex);
            Add("ProcessIdentification.RemoveUnknowns", Resources.Journal_ProcessIdentificationRemoveUnknowns);
            Add("ProcessIdentification.Reper", Resources.Journal_ProcessIdentificationReper);
            Add("ProcessIdentification.UseUndetectedRepers", Resources.Journal_ProcessIdentificationUseUndetectedRepers);
            Add("ProcessIdentification.Usual", Resources.Journal_ProcessIdentificationUsual);
        }

        /// <summary>
        /// Marked not localizable because keys are model type and property names that are matched
        /// in code and never shown to users.
        /// </summary>
        private static void Add([Localizable(false)] String key, String value)
        {
            TransDic.Add(key, value);
        }

        [Localizable(false)]
        public static String Translate(String key)
        {

            String value;
            return TransDic.TryGetValue(key, out value) ? value : "#" + key;
        }


        /// <summary>
        /// For an object whose runtime type is not in types, returns the type name, e.g. "Peak".
        /// For a listed value type it returns the name of the property that holds it on its first
        /// owner, so a TimeResponse held as Begin yields "Begin", and with "Time" this forms the
        /// key "Begin.Time".
        /// </summary>
        private static String GetPropertyName(Object obj, params Type[] types)
        {
            Type type = obj.GetType();
            if (!types.Any(t => t == type))
                return type.Name;

            // Only the first owner from EnumerateOwners is searched; with no owner FindProperty
            // gets null and returns null.
            Object owner = (obj as IOwned).EnumerateOwners().FirstOrDefault();

            return FindProperty(owner, obj);
        }

        /// <summary>
        /// Compares every TypeDescriptor property value of the owner with Equals. It returns null
        /// when none matches, and SingleOrDefault throws InvalidOperationException when more than
        /// one property holds an equal value; AddToJournal catches and logs that exception.
        /// </summary>
        private static String FindProperty(Object obj, Object value)
        {
            if (obj == null) return null;
            return
            TypeDescriptor
            .GetProperties(obj)
            .Cast<PropertyDescriptor>()
            .Where(prop => Equals(prop.GetValue(obj), value))
            .Select(prop => prop.Name)
            .SingleOrDefault();
        }

        /// <summary>
        /// True only when the runtime type exactly equals one of EntryTypes; null gives false.
        /// </summary>
        private static Boolean IsType(Object obj)
        {
            if (obj == null) return false;
            Type type = obj.GetType();
            return EntryTypes.Any(t => t == type);
        }

        /// <summary>
        /// Null becomes an empty string rather than throwing.
        /// </summary>
        private static String ToStringEx(Object value)
        {
            return value != null ? value.ToString() : String.Empty;
        }

        /// <summary>
        /// Set to true only by Init and never reset.
        /// </summary>
        public static Boolean IsInit { get; private set; }
        /// <summary>
        /// Guards every static Convert and GetActiveUser call, so any journaled change made before
        /// Init throws. The AddToJournal overloads catch that exception and return false.
        /// </summary>
        private static void CheckInit()
        {
            if(!IsInit)
                throw new Analytic31Exception("Журнал не проинициализирован делегатами ChromatogramJournal.Init(...)");
        }

        /// <summary>
        /// One-shot setup. It is rejected when any stored delegate is already non-null, and it
        /// accepts null arguments, which the Convert methods later replace with their fallbacks.
        /// </summary>
        public static void Init(Func<string> activeUserDelegate,
                                Converter<object, string> processToString,
                                Converter<object, string> functionToString,
                                Converter<object, string> enumToString,
                                Converter<object, string> doubleToString)
        {
            if (_activeUserDelegate != null ||
                _processToString != null ||
                _functionToString != null ||
                _enumToString != null ||
                _doubleToString != null)
                throw new Analytic31Exception("Init");
            _activeUserDelegate = activeUserDelegate;
            _processToString = processToString;
            _functionToString = functionToString;
            _enumToString = enumToString;
            _doubleToString = doubleToString;
            IsInit = true;
        }

        /// <summary>
        /// Stamped on every entry; an empty string when no delegate was given.
        /// </summary>
        public static string GetActiveUser()
        {
            CheckInit();
            return _activeUserDelegate != null ? _activeUserDelegate() : String.Empty;
        }

        /// <summary>
        /// Unlike the other converters, a missing delegate gives an empty string rather than the
        /// object's ToString.
        /// </summary>
        public static string ConvertProcessToString(object process)
        {
            CheckInit();
            return _processToString != null ? _processToString(process) : String.Empty;
        }

        /// <summary>
        /// Used by ConvertToString for CalibrationFunction values.
        /// </summary>
        public static string ConvertFunctionString(object func)
        {
            CheckInit();
            return _functionToString != null ? _functionToString(func) : ToStringEx(func);
        }

        public static string ConvertEnumToString(object enm)
        {
            CheckInit();
            return _enumToString != null ? _enumToString(enm) : ToStringEx(enm);
        }

        /// <summary>
        /// Used by ConvertToString for every double value, so the delegate decides how numbers are
        /// formatted in the journal.
        /// </summary>
        public static string ConvertDoubleToString(object value)
        {
            CheckInit();
            return _doubleToString != null ? _doubleToString(value) : ToStringEx(value);
        }

        /// <summary>
        /// Queried on each change and in AddEntry. When it returns false, nothing is written and
        /// the forwarding events are not raised.
        /// </summary>
        private readonly Func<bool> _isGLPActive;

        private readonly ChromatogramPackage _package;
        /// <summary>
        /// Subscribes at once, so package, its Chromatogram and that chromatogram's Sample must be
        /// non-null, because SubscribeToChromatogram dereferences them.
        /// </summary>
        public ChromatogramJournal(ChromatogramPackage package, Func<bool> isGLPActive)
        {
            _package = package;
            _isGLPActive = isGLPActive;
            SubscribeToPackage(package);
        }

        /// <summary>
        /// The argument is false for each incoming notification before any filtering, and true
        /// whenever an entry or property row has been written.
        /// </summary>
        public event Action<Boolean> OnChanged;
        private void CallChanged(Boolean flgJournal)
        {
            Action<Boolean> handler = OnChanged;
            if (handler != null) handler(flgJournal);
        }
        /// <summary>
        /// Raised only after a property change has been journaled, with the original sender and
        /// arguments.
        /// </summary>
        public event PropertyChangedEventHandler OnPackagePropertyChanged;
        private void CallPackagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = OnPackagePropertyChanged;
            if (handler != null) handler(sender, e);
        }
        /// <summary>
        /// Raised after a collection change passes the block and GLP checks, even when no entry was
        /// written, as on a Reset.
        /// </summary>
        public event NotifyCollectionChangedEventHandler OnPackageCollectionChanged;
        private void CallPackageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = OnPackageCollectionChanged;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// While set, both notification overloads of AddToJournal return false without writing.
        /// Subscriptions of new items still happen, and the message overload ignores this flag.
        /// </summary>
        private bool _block;
        public void Block()
        {
            _block = true;
        }
        public void UnBlock()
        {
            _block = false;
        }


        /// <summary>
        /// Returns null without writing when GLP is off, when the entry target is a non-permanent
        /// Peak, or when it is a report Process. For example, an Extra inserted into a Peak's
        /// Extras is logged as an Update on that Peak, named "&lt;Peak caption&gt;: &lt;peak
        /// name&gt;". If FindOwner finds nothing, the object itself is used under its "#TypeName"
        /// caption.
        /// </summary>
        private LogEntry AddEntry(object obj, LogOperation operation)
        {
            if (!_isGLPActive())
                return null;

            var entries = _package.LogEntries;

            // The original object and operation are kept because the Extra-insert step at the end
            // needs them after obj has been replaced by its owner.
            object originalObj = obj;
            var originalOperation = operation;

            if (!IsType(obj))
            {
                operation = LogOperation.Update;
                obj = (obj as IOwned).FindOwner(EntryTypes) ?? obj;
            }

            Type type = obj.GetType();
            // Types without a dictionary entry give "#TypeName" as the entry name.
            string name = Translate(type.Name);
            
            // Checked on the resolved object, so any change inside a non-permanent peak, including
            // its extras and points, is dropped.
            if (type == typeof(Peak))
            {
                var peak = (Peak)obj;
                if (!peak.IsPermanent)
                    return null;
                name = String.Format("{0}: {1}", name, peak.Name);
            }
            else
            {
                var proc = obj as Process;
                if (proc != null && ProcessesUtils.IsReportProcess(proc.Id))
                    return null;
                
                var idItem = obj as IIdItem;
                if (idItem != null)
                {
                    if (type == typeof (Peak) || type == typeof (Channel))
                        name = string.IsNullOrEmpty(idItem.Id) ? name : String.Format("{0}: {1}", name, idItem.Id);
                }

                // Only the exact base Process type gets the converter text appended; the four
                // process subtypes already have their own captions.
                if (type == typeof(Process))
                    name += ": " + ConvertProcessToString(obj);

                // A marker entry is named like "<event caption>[<channel name>]" when an owning
                // Channel exists.
                if (type == typeof(Marker))
                {
                    var channel = (obj as IOwned).FindOwner<Channel>();
                    if (channel.IsNotNull())
                        name += String.Format("[{0}]", channel.Name);
                }
            }
            // The entry is added before User is set and before the detail rows, so OnChanged(true)
            // fires while the entry is still incomplete.
            var result = entries.Add(obj, name, operation);

            CallChanged(true);
            result.User = GetActiveUser();
            
            // An inserted or deleted peak records its channel as a row with SpecialValue as the
            // old value.
            if(type == typeof(Peak))
                if (operation == LogOperation.Insert || operation == LogOperation.Delete)
                {
                    var channel = (obj as IOwned).FindOwner<Channel>();
                    if (channel.IsNotNull())
                        AddLogProperty(result, new LogProperty
                                               {
                                                   Name = Resources.Journal_Channel, 
                                                   OldValue = SpecialValue, 
                                                   NewValue = channel.Name
                                               });
                }
            // Inserted or deleted markers get a process header first, then rows for name, time and
            // value, each with SpecialValue as the old value.
            if (type == typeof (Marker))
                if (operation == LogOperation.Insert || operation == LogOperation.Delete)
                {
                    AddProcessInfo(result, obj);
                    var m = obj as Marker;
                    AddLogProperty(result, new LogProperty
                                               {
                                                   Name = Translate("Marker.Name"),
                                                   OldValue = SpecialValue,
                                                   NewValue = m.Name
                                               });
                    AddLogProperty(result, new LogProperty
                                               {
                                                   Name = Translate("Marker.Time"),
                                                   OldValue = SpecialValue,
                                                   NewValue = ConvertToString(m.Time)
                                               });
                    AddLogProperty(result, new LogProperty
                                               {
                                                   Name = Translate("Marker.Value"),
                                                   OldValue = SpecialValue,
                                                   NewValue = ConvertToString(m.Value)
                                               });
                }
            // Runs after the owner entry is complete. The nested call creates a further Update
            // entry on the same owner, holding the Extra's name and its value against
            // SpecialValue, provided that Extra passes the filters in the property overload.
            if (originalOperation == LogOperation.Insert && originalObj is Extra)
                AddToJournal(originalObj, new PropertyChangedEventArgsEx("Value", SpecialValue, ((Extra)originalObj).Value));

            return result;
        }

        /// <summary>
        /// Every row added through either overload raises OnChanged(true).
        /// </summary>
        public void AddLogProperty(LogEntry logEntry, LogProperty property)
        {
            logEntry.Properties.Add(property);
            CallChanged(true);
        }

        public void AddLogProperty(LogEntry logEntry, String name, String oldValue, String newValue)
        {
            logEntry.Properties.Add(name, oldValue, newValue);
            CallChanged(true);
        }

        /// <summary>
        /// Maps Add to Insert and Remove to Delete; Replace, Move and Reset are logged as Update.
        /// New items are logged before old ones. Reset carries no item lists, so nothing is written
        /// but true is still returned and the event forwarded. Any exception is logged to StaticLog
        /// and gives false.
        /// </summary>
        public Boolean AddToJournal(Object sender, NotifyCollectionChangedEventArgs arg)
        {
            try
            {
                CallChanged(false);

                if (_block) 
                    return false;

                if (!_isGLPActive())
                    return false;

                var operation = LogOperation.Update;
                switch (arg.Action)
                {
                    case NotifyCollectionChangedAction.Add: operation = LogOperation.Insert; break;
                    case NotifyCollectionChangedAction.Remove: operation = LogOperation.Delete; break;
                }
                if (arg.NewItems != null)
                    foreach (Object item in arg.NewItems)
                        AddEntry(item, operation);
                if (arg.OldItems != null)
                    foreach (Object item in arg.OldItems)
                    {
                        // Before its removal is logged, a removed Extra gets a Value change to
                        // null recorded, so the journal shows what was lost.
                        if (item is Extra)
                            AddToJournal(item, new PropertyChangedEventArgsEx("Value", null, null));
                        AddEntry(item, operation);
                    }

                CallPackageCollectionChanged(sender, arg);

                return true;
            }
            catch(Exception exc)
            {
                StaticLog.Log(exc, false);
                return false;
            }
        }

        /// <summary>
        /// Only PropertyChangedEventArgsEx is journaled, because it carries old and new values;
        /// plain PropertyChangedEventArgs return false after OnChanged(false).
        /// </summary>
        public Boolean AddToJournal(Object sender, PropertyChangedEventArgs e)
        {
            try
            {
                CallChanged(false);
                if (_block) return false;
                if (!_isGLPActive()) return false;
                PropertyChangedEventArgsEx arg = e as PropertyChangedEventArgsEx;
                if (arg == null)
                    return false;

                var extra = sender as Extra;
                if (extra != null)
                {
                    // Extras are journaled only for Value changes, outside group "Mulder", and
                    // when IsFileterdExtras accepts the name. The args are then renamed to the
                    // extra's name so that it becomes the row caption.
                    if (arg.PropertyName != "Value" || 
                        extra.Group == "Mulder" || !IsFileterdExtras(extra.Name))
                        return false;
                    
                    arg = new PropertyChangedEventArgsEx(extra.Name, arg.OldValue, arg.NewValue);
                }
                else if (sender is Marker && 
                    (arg.PropertyName == "Group" || arg.PropertyName == "Type"))
                    return false;
                
                // These value types are described by where they sit on their owner. Any other
                // sender is described by its own type name, which is later joined with the changed
                // property into a Translate key.
                var propertyName = GetPropertyName(sender, typeof(TimeResponse), typeof(PercentValue), typeof(DeltaValue),
                                                    typeof(CalibrationPoint), typeof(TenValues<double>), typeof(TenValues<string>));


                // Values are converted before AddEntry runs, so a converter exception aborts the
                // change before any entry is written.
                var oldValue = ConvertToString(arg.OldValue);
                var newValue = ConvertToString(arg.NewValue);


                var result = AddEntry(sender, LogOperation.Update);

                if (result == null)
                    return false;
                    
                // A Points change on a Peak is written as one fixed row with SpecialValue on both
                // sides instead of the old and new point sets.
                if (arg.PropertyName == "Points" && propertyName == "Peak")
                {
                    AddLogProperty(result, Resources.Journal_Удалены_точки_компонента, SpecialValue, SpecialValue);
                }
                else
                {
                    // For example, sender Peak with property "Name" gives key "Peak.Name", which
                    // translates to Journal_PeakName. A null propertyName gives ".Name", which
                    // translates to "#.Name".
                    var propertyEntry = extra != null ? extra.Name : Translate(String.Join(".", new[] { propertyName, arg.PropertyName }));
                    if (IsFiltered(propertyEntry))
                        AddLogProperty(result, propertyEntry, oldValue, newValue);

                    // Marker updates also carry the process header; AddProcessInfo skips it when
                    // the entry already has one.
                    if (sender is Marker)
                        AddProcessInfo(result, sender);
                }

                CallPackagePropertyChanged(sender, e);
                
                return true;
            }
            catch (Exception exc)
            {
                StaticLog.Log(exc, false);
                return false;
            }

        }

        /// <summary>
        /// True unless the name is one of the six listed extras.
        /// </summary>
        public static bool IsFileterdExtras(string name)
        {
            return name != "PeakCaption" &&
                    name != "Color" &&
                    name != "IsVisible" && 
                    name != "FileName" &&
                    name != "EndTime" &&
                    name != "InRecord";
        }

        /// <summary>
        /// Checks run in order: strings pass through; calibration functions and doubles use the
        /// Init delegates; enums use their TypeConverter; bools become the Yes/No captions;
        /// anything else uses ToString, and null becomes an empty string. For example, true gives
        /// Journal_Yes.
        /// </summary>
        private string ConvertToString(object value)
        {
            if (value is string)
                return (string)value;
            if (value is CalibrationFunction)
                return ConvertFunctionString(value);
            if (value is Enum)
                return TypeDescriptor.GetConverter(value).ConvertToString(value);
            if (value is bool)
                return ((bool)value == false) ? Resources.Journal_No : Resources.Journal_Yes;
            if (value is double)
                return ConvertDoubleToString(value);
            return ToStringEx(value);
        }

        /// <summary>
        /// Compares translated keys, so only keys missing from TransDic, which carry the "#"
        /// prefix, can be excluded here. Adding one of these keys to the dictionary would stop it
        /// being filtered.
        /// </summary>
        public static Boolean IsFiltered(String name)
        {
            return name != "#Samples.Frequency" &&
                   name != "#Samples.Calculation" &&
                   name != "#Channel.Samples" &&
                   name != "#ChromatogramPackage.Chromatograms" &&
                   name != "#Chromatogram.Sample" &&
                   name != "#Chromatogram.Extras" &&
                   name != "#Chromatogram.Version" &&
                   name != "#Chromatogram.Provider" &&
                   name != "#Chromatogram.AnalyseDate";
        }

        /// <summary>
        /// Inserts at index 0, so the header is always the first row, and at most one header row
        /// per entry is kept. For a non-marker sender nothing is inserted, but OnChanged(true) is
        /// still raised.
        /// </summary>
        private void AddProcessInfo(LogEntry logEntry, Object sender)
        {
            if (logEntry.Properties.Any(a => a.Name.StartsWith(SpecialStart)))
                return;

            var m = sender as Marker;

            if (m.IsNotNull())
                logEntry.Properties.Insert(0, new LogProperty
                                              {
                                                  Name = String.Format("{0}{1}: {2}", SpecialStart, Resources.Journal_Process, ConvertProcessToString(m.Group)),
                                                  NewValue = SpecialValue,
                                                  OldValue = SpecialValue
                                              });

            CallChanged(true);
        }

        /// <summary>
        /// Writes an Execute entry stamped with DateTime.Now and the active user. It ignores both
        /// the GLP delegate and the block flag. An info text becomes a header row with the
        /// SpecialStart prefix.
        /// </summary>
        public Boolean AddToJournal(String message, string info = null)
        {
            try
            {
                var logEntries = _package.LogEntries;
                var result = new LogEntry
                                 {
                                     DateTime = DateTime.Now,
                                     Name = message,
                                     User = GetActiveUser(),
                                     Operation = LogOperation.Execute
                                 };
                logEntries.Add(result);
                if(!String.IsNullOrEmpty(info))
                    result.Properties.Add(new LogProperty { Name = String.Format("{0}{1}", SpecialStart, info), NewValue = SpecialValue, OldValue = SpecialValue });
                CallChanged(true);
                return true;
            }
            catch (Exception exc)
            {
                StaticLog.Log(exc, false);
                return false;
            }
        }

        /// <summary>
        /// The handler arguments given to SubscribeEx only document intent; the actual routing of
        /// each notification is decided in ReceiveWeakEvent by the sender's type.
        /// </summary>
        private void SubscribeToPackage(ChromatogramPackage package)
        {
            SubscribeEx(package, PackagePropertyChanged);

            // Only the top of each listed chromatogram is watched; their children are walked only
            // for the current package.Chromatogram.
            SubscribeCollectionEx(package.Chromatograms);
            foreach (var chromatogram in package.Chromatograms)
                SubscribeEx(chromatogram);

            SubscribeToChromatogram(package.Chromatogram);
        }

        /// <summary>
        /// Walks the chromatogram's objects and collections, subscribing to each collection and
        /// then to each item already in it, so that both later inserts and edits to existing items
        /// are journaled.
        /// </summary>
        private void SubscribeToChromatogram(Chromatogram chromatogram)
        {
            SubscribeEx(chromatogram);
            SubscribeEx(chromatogram.UserInfo);
            SubscribeEx(chromatogram.Sample);
            SubscribeEx(chromatogram.Sample.Volume);

            SubscribeCollectionEx(chromatogram.Extras);
            foreach (var e in chromatogram.Extras)
                SubscribeEx(e);

            SubscribeCollectionEx(chromatogram.Processes);
            foreach (var process in chromatogram.Processes)
            {
                SubscribeEx(process);
                SubscribeCollectionEx(process.Extras);
                foreach (var extra in process.Extras)
                    SubscribeEx(extra);
            }
            
            SubscribeCollectionEx(chromatogram.Channels);
            foreach (var channel in chromatogram.Channels)
                SubscribeToChannel(channel);

            SubscribeEx(chromatogram.ProcessQuantitation);
            SubscribeEx(chromatogram.ProcessIntegration);
            SubscribeEx(chromatogram.ProcessIdentification);
            SubscribeEx(chromatogram.ProcessCalibration);
        }

        private void SubscribeToChannel(Channel channel)
        {
            SubscribeEx(channel);
            SubscribeEx(channel.Samples);

            SubscribeCollectionEx(channel.Markers);
            foreach (var marker in channel.Markers)
                SubscribeEx(marker);

            SubscribeCollectionEx(channel.Extras);
            foreach (var extra in channel.Extras)
                SubscribeEx(extra);

            // Peaks of non-integrable channels are never watched, so their changes are not
            // journaled.
            if (!channel.IsIntegrable)
                return;

            SubscribeCollectionEx(channel.Peaks);
            foreach (var peak in channel.Peaks)
                SubscribeToPeak(peak);
        }

        /// <summary>
        /// Called both during the initial walk and for peaks that arrive later through
        /// ChromCollectionChanged or a replaced Peaks collection.
        /// </summary>
        private void SubscribeToPeak(Peak peak)
        {
            SubscribeEx(peak, PeakPropertyChanged);

            SubscribeToRetention(peak.Retention);
            SubscribeEx(peak.Concentration);
            SubscribeEx(peak.CalibrationFunc);
            
            SubscribeCollectionEx(peak.Extras);
            foreach (var extra in peak.Extras)
                SubscribeEx(extra);

            SubscribeEx(peak.Doubles);
            SubscribeEx(peak.Strings);
            SubscribeEx(peak.Formula);

            // Graduation levels are watched item by item with no collection subscription;
            // PeakPropertyChanged walks them again when the GraduationLevels property changes.
            foreach (var item in peak.GraduationLevels)
                SubscribeEx(item);

            SubscribeToPoints(peak);
        }

        /// <summary>
        /// Points may be null, in which case no point objects are watched.
        /// </summary>
        private void SubscribeToPoints(Peak peak)
        {
            var points = peak.Points;
            if (points.IsNull())
                return;
            SubscribeEx(points.Begin, EndBeginPropertyChanged);
            SubscribeEx(points.End, EndBeginPropertyChanged);
            SubscribeEx(points.Top, PeakPropertyChanged);
        }

        /// <summary>
        /// Raised after a TimeResponse change has been journaled, and with null args when a Peak
        /// arrives in a watched collection.
        /// </summary>
        public event Action<ChromatogramJournal, Object, PropertyChangedEventArgs> OnEndBeginPeakPropertyChanged;
        private void CallOnEndBeginPeakPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Action<ChromatogramJournal, Object, PropertyChangedEventArgs> handler = OnEndBeginPeakPropertyChanged;
            if (handler != null) handler(this, sender, e);
        }

        /// <summary>
        /// The change is journaled before listeners are told, so they see the new entry already in
        /// place.
        /// </summary>
        private void EndBeginPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AddToJournal(sender, e);
            CallOnEndBeginPeakPropertyChanged(sender, e);
        }

        private void SubscribeToRetention(PeakRetention retention)
        {
            SubscribeEx(retention);
            SubscribeEx(retention.Time);
            SubscribeEx(retention.Index);
        }

        /// <summary>
        /// Journals the package change first and then rewires subscriptions for a replaced
        /// collection or chromatogram.
        /// </summary>
        private void PackagePropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            AddToJournal(sender, e);
            // A replaced collection is subscribed again, but only the top object; its children are
            // not walked here. A replaced chromatogram is subscribed together with its children.
            if (e.PropertyName == "Chromatograms")
                SubscribeCollectionEx(_package.Chromatograms);
            if (e.PropertyName == "Chromatogram" && _package.Chromatogram != null)
                SubscribeToChromatogram(_package.Chromatogram);
        }

        /// <summary>
        /// Re-subscribes replaced graduation levels and a replaced calibration function, which
        /// would otherwise go unwatched.
        /// </summary>
        private void PeakPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            AddToJournal(sender, e);

            if(e.PropertyName == "GraduationLevels")
                foreach (var item in ((Peak)sender).GraduationLevels)
                    SubscribeEx(item);

            if(e.PropertyName == "CalibrationFunc")
            {
                var peak = (Peak)sender;
                SubscribeEx(peak.CalibrationFunc);
            }
        }

        /// <summary>
        /// Removing before adding keeps at most one registration per source, so repeated walks over
        /// the same object do not double each journal entry. String.Empty listens to all property
        /// names.
        /// </summary>
        private void SubscribeEx(INotifyPropertyChanged sender, PropertyChangedEventHandler handler = null)
        {
            if (sender == null)
                return;
            PropertyChangedEventManager.RemoveListener(sender, this, String.Empty);
            PropertyChangedEventManager.AddListener(sender, this, String.Empty);
        }

        /// <summary>
        /// Same remove-then-add rule for collection sources, so each collection is registered at
        /// most once.
        /// </summary>
        private void SubscribeCollectionEx(INotifyCollectionChanged sender, NotifyCollectionChangedEventHandler handler = null)
        {
            if (sender == null) 
                return;
            CollectionChangedEventManager.RemoveListener(sender, this);
            CollectionChangedEventManager.AddListener(sender, this);
        }

        /// <summary>
        /// Revision changes on a chromatogram are never journaled.
        /// </summary>
        private void ChromPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is Chromatogram && e.PropertyName == "Revision")
                return;

            // A replaced Peaks collection is subscribed before the change is journaled, including
            // all peaks in it.
            if (sender is Channel && e.PropertyName == "Peaks")
            {
                var peaks = ((Channel)sender).Peaks;
                SubscribeCollectionEx(peaks);
                foreach (var peak in peaks)
                    SubscribeToPeak(peak);
            }

            AddToJournal(sender, e);
        }
        /// <summary>
        /// Journals the change first, then subscribes the new items by type; a new Peak also raises
        /// OnEndBeginPeakPropertyChanged with null args.
        /// </summary>
        private void ChromCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AddToJournal(sender, e);
            if (e.NewItems == null)
                return;

            foreach (Object item in e.NewItems)
            {
                if (item is Channel)
                    SubscribeToChannel((Channel)item);
                else if (item is Peak)
                {
                    SubscribeToPeak((Peak)item);
                    CallOnEndBeginPeakPropertyChanged(item, null);
                }
                else SubscribeEx(item as INotifyPropertyChanged);
            }
        }

        #region Implementation of IWeakEventListener

        /// <summary>
        /// Checks run in order, using "is", so subclasses match too: package first, then
        /// TimeResponse, then Peak, with everything else handled by ChromPropertyChanged. Returning
        /// true tells the manager the event was handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                if (sender is ChromatogramPackage)
                    PackagePropertyChanged(sender, (PropertyChangedEventArgs)e);
                else if (sender is TimeResponse)
                    EndBeginPropertyChanged(sender, (PropertyChangedEventArgs)e);
                else if (sender is Peak)
                    PeakPropertyChanged(sender, (PropertyChangedEventArgs)e);
                else ChromPropertyChanged(sender, (PropertyChangedEventArgs)e);
            }
            else if (managerType == typeof(CollectionChangedEventManager))
                ChromCollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
            return true;
        }

        #endregion
    }
}
