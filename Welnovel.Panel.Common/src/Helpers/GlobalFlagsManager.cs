/*
 * Application-wide state that views bind to, held in a singleton created on first access. Each
 * settable property goes through SetProperty with a name, so listeners get change notifications
 * under that name. Some members are hooks, not state: the scheduler type and the GC check are read
 * and written through delegates that other code installs, with harmless defaults until then. A
 * string dictionary, two shared object dictionaries and a trouble event give other components a
 * common place to exchange data.
 */
using System;
using System.Collections.Concurrent;

namespace Welnovel.Panel.Common.Helpers
{
  public class GlobalFlagsManager : NotifyPropertyChanged
  {
    private static GlobalFlagsManager _instance;
    public static GlobalFlagsManager Instance => _instance ?? (_instance = new GlobalFlagsManager());

    public const string IsConnectedPropertyName = "IsConnected";
    /// <summary>
    /// Listeners that filter change notifications must compare against these exact strings, since
    /// SetProperty raises them under these names.
    /// </summary>
    public static string PortPropertyName = "Port";
    public static string IsAnalysisPropertyName = "IsAnalysis";
    public static string PortRangePropertyName = "PortRange";
    public static string ServiceChannelConnectionIdPropertyName = "ServiceChannelConnectionId";
    public static string StartDatePropertyName = "StartDate";
    
    private bool _godMode;
    private bool _isConnected;
    private bool _isMnemoEditEnabled = false;

    public bool IsConnected
    {
      get { return _isConnected; }
      set { this.SetProperty(ref _isConnected, value, IsConnectedPropertyName); }
    }

    private int _port;
    public int Port
    {
      get { return _port; }
      set { this.SetProperty(ref _port, value, PortPropertyName); }
    }

    /// <summary>
    /// Both GodMode and SecretMode are plain notifying flags; only the notification names differ,
    /// one coming from a constant and one from nameof.
    /// </summary>
    public const string SecretModePropertyName = "SecretMode";
    private bool _secretMode;
    public bool GodMode
    {
      get { return _godMode; }
      set { this.SetProperty(ref _godMode, value, nameof(GodMode)); }
    }
    public bool SecretMode
    {
      get { return _secretMode; }
      set { this.SetProperty(ref _secretMode, value, SecretModePropertyName); }
    }

    private bool _methodEditingInAnalysisEnabled;
    public bool MethodEditingInAnalysisEnabled
    {
      get { return _methodEditingInAnalysisEnabled; }
      set
      {
        this.SetProperty(ref _methodEditingInAnalysisEnabled, value, nameof(MethodEditingInAnalysisEnabled));
        // The log line is written whenever true is assigned, including when the value was already
        // true.
        if (value)
          Converter.Logger.EventsLogger.Info(this, @"!!!!! АКТИВИРОВАНО РЕДАКТИРОВАНИЕ РЕЖИМА ВО ВРЕМЯ АНАЛИЗА !!!!!");
      }
    }

    public bool IsMnemoEditEnabled
    {
      get { return _isMnemoEditEnabled; }
      set { this.SetProperty(ref _isMnemoEditEnabled, value, nameof(IsMnemoEditEnabled)); }
    }

    private bool _multiplePlugins;
    public bool MultiplePlugins
    {
      get { return _multiplePlugins; }
      set { this.SetProperty(ref _multiplePlugins, value, nameof(MultiplePlugins)); }
    }
    
    private int _errorCount;
    public int ErrorCount
    {
      get { return _errorCount; }
      set { this.SetProperty(ref _errorCount, value, nameof(ErrorCount)); }
    }
    private string _lastError;
    public string LastError
    {
      get { return _lastError; }
      set { this.SetProperty(ref _lastError, value, nameof(LastError)); }
    }

    /// <summary>
    /// SatrtDate and StartDate are separate values with separate notification names; the log
    /// rollover in GlobalLogWrapper reads SatrtDate.
    /// </summary>
    public const string SatrtDatePropertyName = "SatrtDate";
    private DateTime _satrtDate;
    public DateTime SatrtDate
    {
      get { return _satrtDate; }
      set { this.SetProperty(ref _satrtDate, value, SatrtDatePropertyName); }
    }

    public const string SchedulerTypePropertyName = "SchedulerType";

    /// <summary>
    /// Nothing is stored here: reads call SchedulerTypeGetter, and writes call SchedulerTypeSetter
    /// and then notify as "SchedulerType", not "SchedulerType1". Before the delegates are
    /// installed, reads give SchedulerType.Auto and writes are dropped.
    /// </summary>
    public SchedulerType SchedulerType1
    {
      get { return SchedulerTypeGetter(); }
      set
      {
        SchedulerTypeSetter(value);
        RaisePropertyChanged(SchedulerTypePropertyName);
      }
    }

    public const string SchedulerTypeSetterPropertyName = "SchedulerTypeSetter";
    /// <summary>
    /// The no-op default lets SchedulerType1 be assigned before any real setter is installed.
    /// </summary>
    private Action<SchedulerType> _schedulerTypeSetter = type => { };
    public Action<SchedulerType> SchedulerTypeSetter
    {
      get { return _schedulerTypeSetter; }
      set { this.SetProperty(ref _schedulerTypeSetter, value, SchedulerTypeSetterPropertyName); }
    }

    public const string SchedulerTypeGetterPropertyName = "SchedulerTypeGetter";
    private Func<SchedulerType> _schedulerTypeGetter = ()=>SchedulerType.Auto;
    public Func<SchedulerType> SchedulerTypeGetter
    {
      get { return _schedulerTypeGetter; }
      set { this.SetProperty(ref _schedulerTypeGetter, value, SchedulerTypeGetterPropertyName); }
    }

    public const string MethodStatePropertyName = "MethodState";
    private bool _methodState;
    public bool MethodState
    {
      get { return _methodState; }
      set { this.SetProperty(ref _methodState, value, MethodStatePropertyName); }
    }

    private int[] _portRange;
    public int[] PortRange
    {
      get { return _portRange; }
      set { this.SetProperty(ref _portRange, value, PortRangePropertyName); }
    }

    private bool _isAnalysis;
    public bool IsAnalysis
    {
      get { return _isAnalysis; }
      set { this.SetProperty(ref _isAnalysis, value, IsAnalysisPropertyName); }
    }

    /// <summary>
    /// IsSkippingTask, ServerTunnelPort and AppType are plain auto-properties and raise no change
    /// notification.
    /// </summary>
    public bool IsSkippingTask { get; set; }

    public bool IsAnyGCFound()
    {
      // Gives false while no getter is installed.
      return IsAnyGcFoundGetter?.Invoke() ?? false;
    }

    /// <summary>
    /// The getter is private, so outside code can only install the check and must go through
    /// IsAnyGCFound to run it.
    /// </summary>
    public Func<bool> IsAnyGcFoundGetter
    {
      private get; set;
    }

    private string _serviceChannelConnectionId;
    public string ServiceChannelConnectionId
    {
      get { return _serviceChannelConnectionId; }
      set { this.SetProperty(ref _serviceChannelConnectionId, value, ServiceChannelConnectionIdPropertyName); }
    }

    public int ServerTunnelPort { get; set; }

    private readonly ConcurrentDictionary<string, string> _globalDictionary = new ConcurrentDictionary<string, string>();
    /// <summary>
    /// A missing key reads as null and assignment overwrites; a null key throws
    /// ArgumentNullException from ConcurrentDictionary, and no change notification is raised.
    /// </summary>
    public string this[string key]
    {
      get
      {
        string result;
        return _globalDictionary.TryGetValue(key, out result) ? result : null;
      }
      set { _globalDictionary[key] = value; }
    }

    /// <summary>
    /// Only the dictionary instances are fixed; any code may add or remove entries in them
    /// concurrently.
    /// </summary>
    public ConcurrentDictionary<string, object> CurrentChromatogramGroup { get; } = new ConcurrentDictionary<string, object>();
    public ConcurrentDictionary<string, object> CurrentChromatogramPack { get; } = new ConcurrentDictionary<string, object>();

    public event Action<object, string> TroubleHappenned;

    /// <summary>
    /// Does nothing when there are no subscribers.
    /// </summary>
    public void InvokeTroubleHappened(object sender, string trouble)
    {
      TroubleHappenned?.Invoke(sender,trouble);
    }

    private DateTime _startDate;
    public DateTime StartDate
    {
      get { return _startDate; }
      set { this.SetProperty(ref _startDate, value, StartDatePropertyName); }
    }

    public AppType AppType { get; set; }
  }
}
