/*
 * Holds the ordered sections of a task and an IsEditable flag, both raising change notifications.
 * TestVacuumTask walks Sections in this order when it runs.
 */
using System.Collections.ObjectModel;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    public class ProcessingManager : NotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Starts as an empty collection, so Sections is non-null until something sets it to null.
        /// </summary>
        private ObservableCollection<ProcessingSection> _sections = new ObservableCollection<ProcessingSection>();

        public const string SectionsPropertyName = "Sections";

        public const string IsEditablePropertyName = "IsEditable";
        private bool _isEditable;

        #endregion

        #region Properties

        public ObservableCollection<ProcessingSection> Sections
        {
            get { return _sections; }
            set { SetProperty(ref _sections, value, SectionsPropertyName); }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            set { SetProperty(ref _isEditable, value, IsEditablePropertyName); }
        }
        #endregion
    }
}
