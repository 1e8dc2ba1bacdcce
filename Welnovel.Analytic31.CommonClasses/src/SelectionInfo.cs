/*
 * SelectionInfo.Init builds one GroupChromatogramInfo per selection group from loose arguments.
 * Any non-string enumerable argument is flattened into its items, while strings and other values
 * each become a single group. All groups share one name converter, so Name is computed from Id on
 * every read rather than stored. GroupChromatogramInfo holds a group's project, its chosen
 * chromatogram names and a single-selection flag, and raises PropertyChanged with the property's
 * name after each set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public class SelectionInfo
    {
        public List<GroupChromatogramInfo> GroupsInfo { get; private set; }

        /// <summary>
        /// Reading Count throws until Init has run, because GroupsInfo starts out null.
        /// </summary>
        public int Count => GroupsInfo.Count;

        public void Init(Func<object, string> nameConverter = null, params object[] values)
        {
            // The default converter turns a null Id into an empty string and any other Id into its
            // ToString() text.
            var converter = nameConverter ?? (a => a == null ? string.Empty : a.ToString());

            // Each call replaces the list, so groups from an earlier Init are dropped.
            GroupsInfo = new List<GroupChromatogramInfo>();
            // Example: Init(null, "A", new[] { 1, 2 }) yields three groups with Ids "A", 1 and 2;
            // the string is kept whole even though it is enumerable.
            foreach (var obj in values)
                if (!(obj is string) && obj is IEnumerable)
                    foreach (var item in (IEnumerable) obj)
                        GroupsInfo.Add(new GroupChromatogramInfo(item, converter));
                else
                    GroupsInfo.Add(new GroupChromatogramInfo(obj, converter));
        }
    }

    public class GroupChromatogramInfo : INotifyPropertyChanged
    {
        private readonly Func<object, string> _nameConverter;

        public GroupChromatogramInfo(object id, Func<object, string> nameConverter)
        {
            Id = id;
            // A null converter here makes Name throw when it is read; Init always passes a
            // non-null one.
            _nameConverter = nameConverter;
            Chromatograms = new List<string>();
        }

        public String Name => _nameConverter(Id);

        public object Id { get; private set; }

        public const string ProjectStr = "Project";
        private string _project;

        public string Project
        {
            get { return _project; }
            set
            {
                _project = value;
                OnPropertyChanged(ProjectStr);
            }
        }

        public const string ChromatogramsStr = "Chromatograms";
        private List<string> _selectedChromatograms = new List<string>();

        public List<string> Chromatograms
        {
            get { return _selectedChromatograms; }
            set
            {
                // A null assignment is replaced by an empty list, so Chromatograms never returns
                // null.
                _selectedChromatograms = value ?? new List<string>();
                OnPropertyChanged(ChromatogramsStr);
            }
        }

        private bool _isSingleSelectionMode;

        [Browsable(false)]
        public bool IsSingleSelectionMode
        {
            get { return _isSingleSelectionMode; }
            set
            {
                _isSingleSelectionMode = value;
                OnPropertyChanged("IsSingleSelectionMode");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "propertyName")]
        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the event to a local means a handler removed between the check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
