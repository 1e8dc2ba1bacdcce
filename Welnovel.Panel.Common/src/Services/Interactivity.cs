/*
 * A change-notifying data holder for an interaction, made of an id, a header with format
 * parameters, a read-only switch, a list of items, a set of commands, the selected command and an
 * audit action. Every setter except Items passes its backing field, the new value and a matching
 * name field to the base SetProperty. Listeners can match PropertyChangedEventArgs.PropertyName
 * against those name fields.
 */
using System.Collections.ObjectModel;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Common.Services
{
    public class Interactivity : NotifyPropertyChanged
    {
        public static string IdPropertyName = "Id";
        
        private string _id;
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, IdPropertyName); }
        }

        public static string HeaderPropertyName = "Header";
        
        private string _header;
        public string Header
        {
            get { return _header; }
            set { SetProperty(ref _header, value, HeaderPropertyName); }
        }

        public const string HeaderParamsPropertyName = "HeaderParams";
        
        private string[] _headerParams;
        public string[] HeaderParams
        {
            get { return _headerParams; }
            set { SetProperty(ref _headerParams, value, HeaderParamsPropertyName); }
        }

        public static string IsReadOnlyPropertyName = "IsReadOnly";
        
        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { SetProperty(ref _isReadOnly, value, IsReadOnlyPropertyName); }
        }

        /// <summary>
        /// Items is not routed through SetProperty, so replacing the collection raises nothing
        /// here; adds and removes are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<InteractivityItem> Items { get; set; } = new ObservableCollection<InteractivityItem>();

        public static string CommandsPropertyName = "Commands";
        
        private InteractivityCommand[] _commands;
        public InteractivityCommand[] Commands
        {
            get { return _commands; }
            set { SetProperty(ref _commands, value, CommandsPropertyName); }
        }

        public static string SelectedCommandPropertyName = "SelectedCommand";
        
        private InteractivityCommand _selectedCommand;
        public InteractivityCommand SelectedCommand
        {
            get { return _selectedCommand; }
            // SelectedCommand is stored separately from Commands, and nothing here checks that it
            // is one of that array's entries.
            set { SetProperty(ref _selectedCommand, value, SelectedCommandPropertyName); }
        }

        public const string AuditActionPropertyName = "AuditAction";

        private AuditAction _auditAction;
        public AuditAction AuditAction
        {
            get { return _auditAction; }
            set { SetProperty(ref _auditAction, value, AuditActionPropertyName); }
        }
    }
}
