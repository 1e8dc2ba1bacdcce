/*
 * Keeps the application's remembered UI state and connection strings in one shared BroSettings
 * object. Callers reach it through BrowserSettings.Instance, which creates it on first read. Each
 * property setter stores the value and raises PropertyChanged with the property's name, so bound
 * views and listeners see updates. Nothing here loads or saves the values, so every field starts
 * at its default (null, 0 or false).
 */
using System.ComponentModel;

namespace Browser
{
	public static class BrowserSettings
	{
		/// <summary>
		/// This field is public, so code may assign an object directly, and Instance returns that
		/// object while it is non-null.
		/// </summary>
		public static BroSettings _instance;

		public static BroSettings Instance
		{
			// The first get creates and stores a new BroSettings; later gets return the same
			// object.
			get { return _instance ?? (_instance = new BroSettings()); }
		}
	}

	public class BroSettings : INotifyPropertyChanged
	{
		private int _manualPageView;
		private string _lastLoadedAudit;
		private string _lastSelectedComputerInAudit;
		private bool _isExpandManualContents;
		private string _lastReviewedSequence;
		private string _lastUsedProject;
		private int _sequenceLogStore;
		private string _lastNews;
		private string _tester;
		private string _dataStoreSecondary;
		private string _engConnections; 
		private bool _isAuditByComputers;
		private bool _isLibraryExpand;
		private string _redmineHost;
		
		

		/// <summary>
		/// These six setters return early when the new value equals the stored one (strings compare
		/// by content), so an unchanged value raises no event.
		/// </summary>
		public int ManualPageView { get { return _manualPageView; } set { if (_manualPageView == value)return; _manualPageView = value; OnPropertyChanged( "ManualPageView" ); } }
		public string LastLoadedAudit { get { return _lastLoadedAudit; } set { if (_lastLoadedAudit == value)return; _lastLoadedAudit = value; OnPropertyChanged( "LastLoadedAudit" ); } }
		public string LastSelectedComputerInAudit { get { return _lastSelectedComputerInAudit; } set { if (_lastSelectedComputerInAudit == value)return; _lastSelectedComputerInAudit = value; OnPropertyChanged( "LastSelectedComputerInAudit" ); } }
		public bool IsExpandManualContents { get { return _isExpandManualContents; } set { if (_isExpandManualContents == value)return; _isExpandManualContents = value; OnPropertyChanged( "IsExpandManualContents" ); } }
		public string LastReviewedSequence { get { return _lastReviewedSequence; } set { if (_lastReviewedSequence == value)return; _lastReviewedSequence = value; OnPropertyChanged( "LastReviewedSequence" ); } }
		public string LastUsedProject { get { return _lastUsedProject; } set { if (_lastUsedProject == value)return; _lastUsedProject = value; OnPropertyChanged( "LastUsedProject" ); } }
		/// <summary>
		/// From here on, setters always store the value and raise PropertyChanged, even when the
		/// value is unchanged.
		/// </summary>
		public int SequenceLogStore { get { return _sequenceLogStore; } set { _sequenceLogStore = value; OnPropertyChanged( "SequenceLogStore" ); } }
		public string LastNews { get { return _lastNews; } set { _lastNews = value; OnPropertyChanged( "LastNews" ); } }
		public string Tester { get { return _tester; } set { _tester = value; OnPropertyChanged( "Tester" ); } }
		public string DataStoreSecondary { get { return _dataStoreSecondary; } set { _dataStoreSecondary = value; OnPropertyChanged( "DataStoreSecondary" ); } }
		public string EngConnections { get { return _engConnections; } set { _engConnections = value; OnPropertyChanged( "EngConnections" ); } }
		public bool IsAuditByComputers { get { return _isAuditByComputers; } set { _isAuditByComputers = value; OnPropertyChanged( "IsAuditByComputers" ); } }
		public bool IsLibraryExpand { get { return _isLibraryExpand; } set { _isLibraryExpand = value; OnPropertyChanged("IsLibraryExpand"); } }
		public string RedmineHost { get { return _redmineHost; } set { _redmineHost = value; OnPropertyChanged("RedmineHost"); } }


		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The delegate is copied to a local before the null check, so an unsubscribe on another
		/// thread between the check and the call cannot leave it null. With no subscribers, nothing
		/// happens.
		/// </summary>
		protected virtual void OnPropertyChanged( string propertyName )
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler( this, new PropertyChangedEventArgs( propertyName ) );
		}

	}
}
