/*
 * Drives one sampler device on a peripheral channel: it connects it, collects the modules the
 * device reports, turns vial settings into jobs and checks each job with the device before sending
 * it. The first connect-state change builds a PalCommunication whose callbacks reach back into
 * this class to supply the selected method, report modules, resolve module references, log
 * messages, release method validation and count down overlapping jobs. Reported modules decide
 * which of the three injection modes are offered. ProcessVials must run before Execute because it
 * fills PalJobs and decides overlapping mode, in which every job is headspace and the whole batch
 * is checked and sent by the first Execute. Methods loaded or saved through UI commands or JSON
 * from the UI, as XML, replace entries in the method storage by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Scheduler;
using Welnovel.Panel.Scheduler.Communication;
using Welnovel.Panel.TaskManager.Helpers;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.Pal.PalInjectionMethods;
using Welnovel.Periphery.ASCommon.Helpers;
using System.IO;

namespace Welnovel.Periphery.Pal
{
  public class PalDevice : PeripheryDeviceBase<PalConfig>, IPeripheralBusyDevice
  {
    #region Init

    /// <summary>
    /// Disconnecting is hooked only when the channel is a DirectPeripheralChannel, while
    /// ConnectedStateChanged is hooked on every channel.
    /// </summary>
    public PalDevice(IPeripheralCommunication communication, string id, string name,
      IPeripheralStorage peripheralStorage, Func<bool> isOpenResourceSent, Action clearConnection)
      : base(communication, id, name, peripheralStorage)
    {
      Communication = communication;
      Id = id;
      Name = name;
      Config = new PalConfig();
      var directChannel = communication.Channel as DirectPeripheralChannel;
      if (directChannel != null)
      {
        directChannel.Disconnecting += OnDisconnecting;
      }
      IsOpenResourceSent = isOpenResourceSent;
      ClearConnection = clearConnection;
      Communication.Channel.ConnectedStateChanged += OnConnectedStateChanged;
    }

    /// <summary>
    /// Read on the first connect-state change to decide whether modules are queried straight away.
    /// </summary>
    private Func<bool> IsOpenResourceSent;
    /// <summary>
    /// Runs first in OnDisconnecting, before the disconnect message is sent.
    /// </summary>
    private Action ClearConnection;

    #endregion

    #region PublicProperties

    public bool IsBusy { get; set; }

    private string _deviceState;
    /// <summary>
    /// Also written by PrintEventLogMessage, but only while a vial address is current.
    /// </summary>
    public string DeviceState
    {
      get { return _deviceState; }
      set
      {
        _deviceState = value;
        OnPropertyChanged("DeviceState");
      }
    }

    public IPEndPoint Address { get; set; }
    public string ClientId { get; set; }

    private ObservableCollection<PalModule> _availableModules;
    /// <summary>
    /// With no backing collection the getter hands out a new empty one that is not kept, so changes
    /// to it are lost. The private setter also reruns the injection-mode check with the new
    /// modules.
    /// </summary>
    public ObservableCollection<PalModule> AvailableModules
    {
      get
      {
        return _availableModules ?? new ObservableCollection<PalModule>();
      }
      private set
      {
        _availableModules = value;
        OnPropertyChanged("AvailableModules");
        CheckInjectionModesAvailability(value);
      }
    }

    private ObservableCollection<string> _availableInjectionModes;
    /// <summary>
    /// Reads fall back to a new, unkept empty collection like AvailableModules.
    /// CheckInjectionModesAvailability adds to it by reassigning through this setter.
    /// </summary>
    public ObservableCollection<string> AvailableInjectionModes
    {
      get
      {
        return _availableInjectionModes ?? new ObservableCollection<string>();
      }
      set
      {
        _availableInjectionModes = value;
        OnPropertyChanged("AvailableInjectionModes");
      }
    }

    private string _selectedInjectionMode;

    /// <summary>
    /// Setting a mode clears the validation result and the running flag, so the next overlapping
    /// Execute checks and sends the batch again.
    /// </summary>
    public string SelectedInjectionMode
    {
      get { return _selectedInjectionMode; }
      set
      {
        _selectedInjectionMode = value;
        OnPropertyChanged("SelectedInjectionMode");
        RaiseOnInjectionModeChanged(value);
      }
    }

    /// <summary>
    /// PalCommunication reads this through GetSelectedPalMethod during the check chain, so
    /// CheckMethodBeforeStart sets it to the job's method before starting that chain.
    /// </summary>
    private IPalMethod _selectedPalMethod;
    public IPalMethod SelectedPalMethod
    {
      get { return _selectedPalMethod; }
      set
      {
        _selectedPalMethod = value;
      }
    }

    private PalMethodCommand _addNewMethod;
    public PalMethodCommand AddNewMethod
    {
      get
      {
        // The command parameter is cast to InjectionMode, and that mode creates a method using the
        // modules found so far.
        return _addNewMethod ?? new PalMethodCommand(obj =>
        {
          (obj as InjectionMode).CreateNewMethod(AvailableModules);
        });
      }
    }

    private PalMethodCommand _copyMethod;
    public PalMethodCommand CopyMethod
    {
      get
      {
        return _copyMethod ?? new PalMethodCommand(obj =>
        {
          (obj as InjectionMode).CopyMethod(AvailableModules);
        });
      }
    }

    private PalMethodCommand _saveMethodParamsToCurMethodFile;
    public PalMethodCommand SaveMethodParamsToCurMethodFile
    {
      get
      {
        // Saves the selected method to its current file, then reinitialises the mode with the
        // saved path and replaces the storage entry with the same name.
        return _saveMethodParamsToCurMethodFile ?? new PalMethodCommand(obj =>
        {
          var mode = obj as InjectionMode;
          FileHelper.SavePalMethodParamsToCurMethodFile(mode, (injMode, path) =>
          {
            mode.InitMethod(mode.SelectedMethod, path);
            AddMethodToStorage(mode.SelectedMethod.MethodName, mode.SelectedMethod);
          });
        });
      }
    }

    private PalMethodCommand _saveMethodParamsCommand;
    public PalMethodCommand SaveMethodParamsCommand
    {
      get
      {
        // Same as the save above, but uses the InjectionMode and path that FileHelper passes to
        // the callback.
        return _saveMethodParamsCommand ?? new PalMethodCommand(obj =>
        {
          var mode = obj as InjectionMode;
          FileHelper.SavePalMethodParams(mode, (injMode, path) =>
          {
            mode.InitMethod(injMode.SelectedMethod, path);
            AddMethodToStorage(mode.SelectedMethod.MethodName, mode.SelectedMethod);
          });
        });
      }
    }

    private PalMethodCommand _loadMethodParamsCommand;
    public PalMethodCommand LoadMethodParamsCommand
    {
      get
      {
        // Clears the running flag so a later overlapping run validates the batch again.
        return _loadMethodParamsCommand ?? new PalMethodCommand(obj =>
        {
          isRunning = false;
          var mode = obj as InjectionMode;
            LoadMethod(mode);
        });
      }
    }

    /// <summary>
    /// Rebuilt by ProcessVials, cleared by Stop and sent as one batch in overlapping mode.
    /// </summary>
    private List<IPalJob> _palJobs = new List<IPalJob>();
    public List<IPalJob> PalJobs
    {
      get
      {
        return _palJobs;
      }
      set
      {
        _palJobs = value;
      }
    }



    private PalMethodCommand _devicesSearchCommand;
    public PalMethodCommand DevicesSearchCommand
    {
      get
      {
        // Replies come back through the AddPalModules callback. SamplerCommunication exists only
        // after the first connect-state change.
        return _devicesSearchCommand ?? new PalMethodCommand(obj =>
        {
          AvailableInjectionModes.Clear();
          AvailableModules.Clear();
          SamplerCommunication.QueryModulesSend();
        });
      }
    }
    /// <summary>
    /// Entries are keyed by name. AddMethodToStorage replaces entries with the same name, and
    /// CreatePalJob looks methods up by the settings' method name.
    /// </summary>
    private ASMethodStorage<PalMethod> _palMethodsStorage;
    public ASMethodStorage<PalMethod> PalMethodsStorage
    {
      get
      {
        return _palMethodsStorage;
      }
      set
      {
        _palMethodsStorage = value;
      }
    }
    /// <summary>
    /// Updated on every connect-state change. While false, GetStages returns no stages and
    /// ProcessVials leaves PalJobs alone.
    /// </summary>
    public bool IsConnected { get; set; }
    #endregion

    private LiquidMode _liquidModeParams = new LiquidMode();
    public LiquidMode LiquidModeParams
    {
      get
      {
        return _liquidModeParams;
      }
      set
      {
        _liquidModeParams = value;
        OnPropertyChanged("LiquidModeParams");
      }
    }

    private HeadspaceMode _headspaceModeParams = new HeadspaceMode();
    public HeadspaceMode HeadspaceModeParams
    {
      get
      {
        return _headspaceModeParams;
      }
      set
      {
        _headspaceModeParams = value;
        OnPropertyChanged("HeadspaceModeParams");
      }
    }

    private SPMEMode _spmeModeParams = new SPMEMode();
    public SPMEMode SPMEModeParams
    {
      get
      {
        return _spmeModeParams;
      }
      set
      {
        _spmeModeParams = value;
        OnPropertyChanged("SPMEModeParams");
      }
    }

    /// <summary>
    /// Each read builds a new collection, but it holds the same three mode objects, so changes to a
    /// mode persist. The order liquid, headspace, SPME also decides which mode
    /// CheckInjectionModesAvailability selects last.
    /// </summary>
    public ObservableCollection<InjectionMode> AvailableModes
    {
      get
      {
        return new ObservableCollection<InjectionMode>
          {
            LiquidModeParams,
            HeadspaceModeParams,
            SPMEModeParams
          };
      }
    }

    #region IPeripheralDevice

    /// <summary>
    /// Requires SamplerCommunication, so it fails if the channel disconnects before any
    /// connect-state change has been seen.
    /// </summary>
    public void OnDisconnecting(IPeripheralChannel channel)
    {
      ClearConnection();
      SamplerCommunication.DisconnectSend();
      EventsLogger.Info(this, "Disconnecting...");
    }

    /// <summary>
    /// Auto-reset, so each validation release wakes one waiting check and then resets. A release
    /// that arrives with no waiter stays signalled until the next check resets it.
    /// </summary>
    private AutoResetEvent validateMethodRE = new AutoResetEvent(false);

    /// <summary>
    /// Tracks the connected state on every change. The communication, the file helper and the
    /// address are set up only on the first connect-state change.
    /// </summary>
    private void OnConnectedStateChanged(IPeripheralChannel channel, bool arg)
    {
      // SamplerCommunication is never reset here, so later reconnects keep the first communication
      // and address.
      IsConnected = arg;
      if (SamplerCommunication != null)
      {
        return;
      }
      // The channel name is the stop point from which pspCommands resolves the device address.
      var stopPoint = channel.Name;
      Address = pspCommands.GetAddressInfo(stopPoint);
      EventsLogger.Info(this, "Device " + Address + " was connected");
      SamplerCommunication = new PalCommunication(Communication, Address,
        GetSelectedPalMethod,
        AddPalModules,
        GetModuleReferenceByName,
        PrintEventLogMessage,
        ValidationSuccessfulRelease,
        ValidationErrorRelease,
        IsOverlappingRunning);
      FileHelper = new PalFileHelper();
      // Sends the module query here only if the open-resource message has already gone out.
      if (IsOpenResourceSent())
      {
        SamplerCommunication.QueryModulesSend();
      }
    }

    /// <summary>
    /// Needs SamplerCommunication, which exists only after the first connect-state change.
    /// </summary>
    public void Initialize()
    {
      SamplerCommunication.ConnectSend();
    }
    #endregion

    #region Private

    private void RaiseOnInjectionModeChanged(string mode)
    {
      isValidationSuccessful = false;
      isRunning = false;
    }

    /// <summary>
    /// Matches names exactly and returns the first match's reference. An unknown name gives an
    /// empty string.
    /// </summary>
    private string GetModuleReferenceByName(string name)
    {
      var modules = AvailableModules.Where(x => object.Equals(x.Name, name));
      return modules.Any() ? modules.FirstOrDefault().Reference : "";
    }

    /// <summary>
    /// Runs on the panel thread. Reassigning through the private setter raises the change notice
    /// and reruns the injection-mode check with the merged list.
    /// </summary>
    private void AddPalModules(IEnumerable<PalModule> modules)
    {
      PanelThreadHelper.Invoke(() =>
        {
          AvailableModules = AvailableModules.AddRange(modules);
          modules.ToList().ForEach(a =>
            {
              EventsLogger.Info(this, a.Name + " was founded");
            });
        });
    }

    /// <summary>
    /// Stays null until the first connect-state change, and OnConnectedStateChanged uses that to
    /// build it only once.
    /// </summary>
    private PalCommunication SamplerCommunication;
    private PalFileHelper FileHelper;

    /// <summary>
    /// While true, GroupJobRunning sends nothing. Start, Stop, a mode change, a method load and the
    /// overlapping countdown reaching zero clear it.
    /// </summary>
    private bool isRunning;
    /// <summary>
    /// Written by the validation callbacks and read after the wait in CheckMethodBeforeStart.
    /// </summary>
    private bool isValidationSuccessful;

    private void ValidationErrorRelease()
    {
      isValidationSuccessful = false;
      // The flag is written before Set so the woken check reads this result.
      validateMethodRE.Set();
    }

    private void ValidationSuccessfulRelease()
    {
      isValidationSuccessful = true;
      validateMethodRE.Set();
    }

    private IPalMethod GetSelectedPalMethod()
    {
      return SelectedPalMethod;
    }
    /// <summary>
    /// The runtime type of the mode's selected method chooses the type to load. The loaded method
    /// goes into the mode, gets the modules, and a clone is stored. Any other type, or null, loads
    /// nothing.
    /// </summary>
    private void LoadMethod(InjectionMode mode)
    {
      var method = mode.SelectedMethod;
      if (method is PalLiquidInjectionMode)
      {
        FileHelper.LoadPalMethodParams<PalLiquidInjectionMode>((methodParams, path) =>
        {
          mode.InitMethod(methodParams, path);
          mode.ProvideModules(AvailableModules);
          AddMethodToStorage(methodParams.MethodName, methodParams.Clone<PalLiquidInjectionMode>());
        });
      }
      else
        if (method is PalHeadspaceInjectionMode)
        {
          FileHelper.LoadPalMethodParams<PalHeadspaceInjectionMode>((methodParams, path) =>
          {
            mode.InitMethod(methodParams, path);
            mode.ProvideModules(AvailableModules);
            AddMethodToStorage(methodParams.MethodName, methodParams.Clone<PalHeadspaceInjectionMode>());
          });
        }
        else
          if (method is PalSPMEInjectionMode)
          {
            FileHelper.LoadPalMethodParams<PalSPMEInjectionMode>((methodParams, path) =>
            {
              mode.InitMethod(methodParams, path);
              mode.ProvideModules(AvailableModules);
              AddMethodToStorage(methodParams.MethodName, methodParams.Clone<PalSPMEInjectionMode>());
            });
          }
    }

    /// <summary>
    /// Renames the given method before wrapping it. A replacement keeps its position: storage
    /// [A,B,C] with a new B becomes [A,B',B,C] after the insert and [A,B',C] after the remove.
    /// </summary>
    private void AddMethodToStorage(string name, IPalMethod palMethod)
    {
      palMethod.MethodName = name;
      var newMethod = new PalMethod 
        { 
          Name = name, Params = palMethod 
        };
      var findedMethod = PalMethodsStorage.Methods.Where(x => x.Name == newMethod.Name).FirstOrDefault();
      if (findedMethod != null)
      {
        PalMethodsStorage.Methods.Insert(PalMethodsStorage.Methods.IndexOf(findedMethod), newMethod);
        PalMethodsStorage.Methods.Remove(findedMethod);
      }
      else
      {
        PalMethodsStorage.Add(newMethod);
      }
    }

    /// <summary>
    /// Only modes that are available and not yet listed are appended on the panel thread, selected
    /// and given the modules. Modes already listed are skipped and get no new modules.
    /// </summary>
    private void CheckInjectionModesAvailability(ObservableCollection<PalModule> modules)
    {
      foreach (var mode in AvailableModes)
      {
        EventsLogger.Info(this, "Checking " + mode.Name + " injection mode");
        var isAvailable = mode.CheckInjectionModeAvailability(modules);
        if (isAvailable && !AvailableInjectionModes.Contains(mode.Name))
        {
          // Обязательно регистрированный в UI поток.
          PanelThreadHelper.Invoke(() =>
            {
              AvailableInjectionModes = AvailableInjectionModes.AddRange(mode.Name);
              SelectedInjectionMode = mode.Name;
              mode.ProvideModules(modules);
            });
        }
      }
    }

    /// <summary>
    /// The sampler-side check runs even when the mode checks have already found errors. Both error
    /// lists are returned together.
    /// </summary>
    private List<string> CheckBeforeStart(PalJob job)
    {
      var errors = new List<string>()
        .Concat(CheckInjectionMode(job))
        .ToList();
      var errorsPartMethod = CheckMethodBeforeStart(job);
      return errors.Concat(errorsPartMethod).ToList();
    }

    /// <summary>
    /// The job method's runtime type picks the matching mode object's checks. Any other method type
    /// yields no errors.
    /// </summary>
    private List<string> CheckInjectionMode(PalJob job)
    {
      var error = new List<string>();
      if (job.Method is PalLiquidInjectionMode)
      {
        error = error.Concat(LiquidModeParams.CheckInjectionModeBeforeStart(job, AvailableModules)).ToList();
      }
      else
        if (job.Method is PalHeadspaceInjectionMode)
        {
          error = error.Concat(HeadspaceModeParams.CheckInjectionModeBeforeStart(job, AvailableModules)).ToList();
        }
        else
          if (job.Method is PalSPMEInjectionMode)
          {
            error = error.Concat(SPMEModeParams.CheckInjectionModeBeforeStart(job, AvailableModules)).ToList();
          }
      return error;
    }

    private List<string> CheckMethodBeforeStart(PalJob job)
    {
      SelectedPalMethod = job.Method;
      isValidationSuccessful = false;
      // Reset drops any release left signalled by an earlier check, so the wait below only sees
      // this check's result.
      validateMethodRE.Reset();
      SamplerCommunication.StartPalCheckCommandsChain();
      // Blocks the calling thread for up to 40 seconds until the sampler's check chain calls
      // ValidationSuccessfulRelease or ValidationErrorRelease. A timeout counts as a failed
      // check.
      validateMethodRE.WaitOne(TimeSpan.FromSeconds(40), true);
      if (!isValidationSuccessful)
      {
        // The message names the vial's full address. It is both logged and returned.
        var errorMessage = "Vial " + job.VialAdress.FullAdress + " : something went wrong on sampler method checking";
        PrintEventLogMessage(errorMessage);
        return new List<string> { errorMessage };
      }
      return new List<string>();
    }

    /// <summary>
    /// isOverlappingMode is set by ProcessVials. overlappingJobsCount is set to the job count when
    /// a batch is sent and counted down by IsOverlappingRunning.
    /// </summary>
    private bool isOverlappingMode;
    private int overlappingJobsCount;

    private PalAnalysesCheckHelper AnalysesCheckHelper = new PalAnalysesCheckHelper();

    /// <summary>
    /// True only when the list is non-empty and every PalJob in it has a headspace method. Items
    /// that are not PalJob are ignored. So [headspace, headspace] gives true, [headspace, liquid]
    /// gives false and an empty list gives false.
    /// </summary>
    private bool CheckOverlappingMode()
    {
      if (!PalJobs.Any())
      {
        return false;
      }
      foreach (var job in PalJobs)
      {
        var palJob = job as PalJob;
        if (palJob != null && !(palJob.Method is PalHeadspaceInjectionMode))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Called by PalCommunication. Each call in overlapping mode counts one job down. With 3 jobs
    /// the calls return true, true, then false and clear isRunning. Outside overlapping mode it
    /// always returns false.
    /// </summary>
    private bool IsOverlappingRunning()
    {
      if (isOverlappingMode)
      {
        overlappingJobsCount--;
        if (overlappingJobsCount == 0)
        {
          isRunning = false;
          return false;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// In overlapping mode every Execute lands here, but only the call made while isRunning is
    /// false checks and sends the batch. Each job check can block for 40 seconds, so n jobs can
    /// block for up to n×40 seconds.
    /// </summary>
    private void GroupJobRunning()
    {
      if (!isRunning)
      {
        var errors = new List<string>();
        foreach (var job in PalJobs)
        {
          var palJob = job as PalJob;
          if (palJob != null)
          {
            var e = CheckBeforeStart(palJob);
            if (e.Any())
            {
              e.ForEach(error =>
                {
                  PrintEventLogMessage(error);
                });
              errors = errors.Concat(e).ToList();
            }
          }
        }
        if (errors.Any())
        {
          // Each error has already been logged. The exception carries no message and leaves
          // Execute uncaught.
          throw new Exception();
        }
        isRunning = true;
        overlappingJobsCount = PalJobs.Count();
        SamplerCommunication.RunBatch(PalJobs);
      }
    }

    private void SingleJobRunning(IPalJob job)
    {
      // Sends just this job, in contrast to the whole PalJobs list in overlapping mode.
      SamplerCommunication.RunBatch(job);
    }

    /// <summary>
    /// Returns null when the method name is not in storage or when any step throws, for example
    /// settings that are not PalSettings or a rack that cannot be resolved.
    /// </summary>
    private IPalJob CreatePalJob(IPeripheralSettings settings)
    {
      try
      {
        var palSettings = settings as PalSettings;
        var methods = PalMethodsStorage.Methods.Where(x => string.Equals(x.Name, palSettings.Method.Name));
        if (methods.Count() == 0)
        {
          return null;
        }
        // The job runs the stored method's parameters, while its MethodName comes from the
        // settings' method.
        var method = methods.FirstOrDefault().Params;
        var palVial = new PalVialAdress(settings.VialNumber);
        var palJobParameters = new List<PalMethodParameter>();
        // The sampleRack reference is found by looking up the vial's rack among the available
        // modules. sampleIndex is the vial number as text.
        palJobParameters.Add(new PalMethodParameter
        { Type = "Uri", xKey = "sampleRack", Value = palVial.GetRack(AvailableModules).Reference });
        palJobParameters.Add(new PalMethodParameter
        { Type = "Int", xKey = "sampleIndex", Value = palVial.VialNumber.ToString() });
        var job = new PalJob
                    {
                      MethodName = palSettings.Method.Params.MethodName,
                      Parameters = palJobParameters,
                      xNS = "Scheduler",
                      VialAdress = palVial,
                      Method = method
                    };
        return job;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Set by Execute and cleared by Stop. While it is non-empty, logged messages also become
    /// DeviceState.
    /// </summary>
    private string curVialAdress = "";

    /// <summary>
    /// Resolves the device address from the channel name on the first connect.
    /// </summary>
    private PalPspCommands pspCommands = new PalPspCommands();

    //Метод для печати сообщения в event log
    private void PrintEventLogMessage(string message)
    {
      // Logged through the scheduler under this device's Id.
      Communication.Master.Scheduler.LogMessage(message, false, Id);
      if (!string.IsNullOrEmpty(curVialAdress))
      {
        DeviceState = message;
      }
    }


    private Queue<Action> QueryModulesQueue = new Queue<Action>();

    #endregion

    #region Interfaces Realization

    #region PeripheryDeviveBase<PalConfg>

    /// <summary>
    /// The stage must be a PalPanelStage. In overlapping mode Success is returned whether or not
    /// this call sent the batch. Otherwise the stage's own job is checked, and errors give
    /// EquipmentFailure without sending anything.
    /// </summary>
    public override PeripheralStageExecutionResult Execute(IPanelStage stage)
    {
      var palPanelStage = stage as PalPanelStage;
      curVialAdress = palPanelStage.VialNumber.ToString();
      if (isOverlappingMode)
      {
        GroupJobRunning();
      }
      else
      {
        var job = palPanelStage.Job as PalJob;
        if (job != null)
        {
          var errors = CheckBeforeStart(job);

          if (!errors.Any())
          {
            SingleJobRunning(job);
          }
          else
          {
              errors.ForEach(error =>
            {
              PrintEventLogMessage(error);
            });
            return new PeripheralStageExecutionResult
              {
                Result = PeripheralExecutionResult.EquipmentFailure
              };
          }
        }
        else
        {
          // A stage without a PalJob cannot run, so the stage is rejected with its name.
          throw new Exception("Stage '" + stage.Name + "' cannot be started");
        }
      }
      return new PeripheralStageExecutionResult
        {
          Result = PeripheralExecutionResult.Success,
          Message = stage.Status
        };
    }

    /// <summary>
    /// Copies the method's sample volume into the settings before building the job. A method
    /// missing from storage gives no stages, while a missing method on the settings throws with the
    /// vial number.
    /// </summary>
    public override IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
    {
      var palSetting = settings as PalSettings;
      if (IsConnected)
      {
        try
        {
          palSetting.Volume = palSetting.Method.Params.SampleVolume;
          var job = CreatePalJob(settings);
          if (job == null)
          {
            return new List<PalPanelStage>();
          }
          var stage = new PalPanelStage
            {
              Name = "Running method '" + palSetting.Method.Params.MethodName + "'",
              VialNumber = settings.VialNumber,
              Status = "Running method '" + palSetting.Method.Params.MethodName + "' was started",
              Job = job,
              StartChannel = settings.StartChannel,
              NeedCheckReady = false,
            };
          return new List<PalPanelStage> { stage };
        }
        catch (Exception)
        {
          throw new Exception("Injection method is not selected for vial " + settings.VialNumber);
        }
      }
      else
      {
        // While disconnected the result is an empty list, so the vial gets no stages.
        return new List<Panel24Stage>();
      }
    }

    public override void Pause()
    {
    }

    public override void Resume()
    {
    }

    public override String GetSettings()
    {
      return null;
    }

    public override void SetSettings(String settings)
    {
    }

    /// <summary>
    /// Data holds a mode name for NewMode, SaveMode and CopyMode, and ModeName plus method XML for
    /// LoadMode. An unknown mode name returns silently.
    /// </summary>
    public override void DataFromUI(String data)
    {
      var uiData = data.FromJSONString<PalUIData>();
      switch (uiData.Id)
      {
        case PalUICommand.NewMode:
          var modeName = (string)uiData.Data;
          var mode = GetCurrentMode(modeName);
          if (mode == null) { return; }
          mode.CreateNewMethod(AvailableModules);
          break;
        case PalUICommand.LoadMode:
          var ModeName = (string)uiData.Data.ModeName;
          var current = GetCurrentMode(ModeName);
          var method = (string)uiData.Data.Method;
          if (current == null || method == null) { return; }
          // The type of the mode's currently selected method decides the XML type. If none
          // matches, nothing is loaded and no reply is sent.
          if (current.SelectedMethod is PalLiquidInjectionMode)
          {
            LoadModeFromUi<PalLiquidInjectionMode>(current, method);
          }
          else
            if (current.SelectedMethod is PalSPMEInjectionMode)
            {
              LoadModeFromUi<PalSPMEInjectionMode>(current, method);
            }
            else
              if (current.SelectedMethod is PalHeadspaceInjectionMode)
              {
                LoadModeFromUi<PalHeadspaceInjectionMode>(current, method);
              }
          break;
        case PalUICommand.SaveMode:
          var SaveModeName = (string)uiData.Data;
          var injectionMode = GetCurrentMode(SaveModeName);
          if (injectionMode == null) { return; }
          if (injectionMode.SelectedMethod is PalLiquidInjectionMode)
          {
            SaveModeToUi<PalLiquidInjectionMode>(injectionMode);
          }
          else
            if (injectionMode.SelectedMethod is PalSPMEInjectionMode)
            {
              SaveModeToUi<PalSPMEInjectionMode>(injectionMode);
            }
            else
              if (injectionMode.SelectedMethod is PalHeadspaceInjectionMode)
              {
                SaveModeToUi<PalHeadspaceInjectionMode>(injectionMode);
              }
          break;
        case PalUICommand.CopyMode:
          var CopyModeName = (string)uiData.Data;
          var Mode = GetCurrentMode(CopyModeName);
          if (Mode == null) { return; }
          Mode.CopyMethod(AvailableModules);
          break;
      }
    }

    /// <summary>
    /// Appends the parsed method to the mode, selects it, gives it the modules and stores a clone.
    /// The LoadMode reply carries null data on success and the exception message on failure.
    /// </summary>
    private void LoadModeFromUi<T>(InjectionMode mode, string method) where T : IPalMethod
    {
      try
      {
        var methodObj = DeserializeModeFromUi<T>(method);
        mode.Methods = mode.Methods.Concat(new IPalMethod[] { methodObj });
        mode.SelectedMethod = methodObj;
        mode.ProvideModules(AvailableModules);
        AddMethodToStorage(methodObj.MethodName, methodObj.Clone<T>());
        DataToUI(new PalUIData
        {
          Id = PalUICommand.LoadMode,
          Data = null
        }.ToJSONString());
      }
      catch (Exception e)
      {
        DataToUI(new PalUIData
        {
          Id = PalUICommand.LoadMode,
          Data = e.Message
        }.ToJSONString());
      }
    }

    /// <summary>
    /// Stores the selected method, then sends its XML and name. Any exception is swallowed, so the
    /// UI gets no SaveMode reply on failure. The cast relies on the caller having matched T to the
    /// selected method's type.
    /// </summary>
    private void SaveModeToUi<T>(InjectionMode mode) where T : IPalMethod
    {
      try
      {
        if (mode == null)
        {
          return;
        }
        AddMethodToStorage(mode.SelectedMethod.MethodName, mode.SelectedMethod);
        var methodObj = SerializeModeToUi<T>((T)mode.SelectedMethod);
        DataToUI(new PalUIData
        {
          Id = PalUICommand.SaveMode,
          Data = new
          {
            Method = methodObj,
            MethodName = mode.SelectedMethod.MethodName
          }
        }.ToJSONString());
      }
      catch (Exception)
      {
      }
    }

    private T DeserializeModeFromUi<T>(string method)
    {
      var Xs = new XmlSerializer(typeof(T));
      // With DTDs prohibited, input carrying a DTD makes the reader throw, and LoadModeFromUi
      // reports that back to the UI.
      var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
      using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(method)))
      using (var xmlReader = XmlReader.Create(memoryStream, readerSettings))
      {
        return (T)Xs.Deserialize(xmlReader);
      }
    }

    private string SerializeModeToUi<T>(T method)
    {
      var Xs = new XmlSerializer(typeof(T));
      using (var memoryStream = new MemoryStream())
      {
        Xs.Serialize(memoryStream, method);
        // The serialized bytes are decoded as UTF-8 to give the whole XML document as a string.
        return Encoding.UTF8.GetString(memoryStream.ToArray());
      }
    }

    private InjectionMode GetCurrentMode(string name)
    {
      // Exact name match among the three modes. No match gives null, which makes DataFromUI
      // return.
      return AvailableModes.FirstOrDefault(m => m.Name == name);
    }

    #endregion

    #region IPeripheralDevice

    /// <summary>
    /// Only clears the running flag, so the next overlapping Execute checks and sends the batch
    /// again.
    /// </summary>
    public override void Start()
    {
      isRunning = false;
    }

    /// <summary>
    /// Requires SamplerCommunication for the abort. Clearing curVialAdress stops messages from
    /// updating DeviceState.
    /// </summary>
    public override void Stop()
    {
      isRunning = false;
      SamplerCommunication.AbortRunSend();
      PalJobs.Clear();
      curVialAdress = "";
    }

    /// <summary>
    /// Acts only on event index 0 and only while connected. Vials whose job cannot be built are
    /// dropped, and overlapping mode is recomputed from the remaining jobs.
    /// </summary>
    public void ProcessVials(IEnumerable<IPeripheralSettings> vials, int eventIndex)
    {
      if(eventIndex != 0)
      {
        return;
      }
      if (IsConnected)
      {
        lock (this)
        {
          PalJobs.Clear();
          foreach (var vial in vials)
          {
            var settings = vial as PalSettings;
            var job = CreatePalJob(settings) as PalJob;
            if (job != null)
            {
              PalJobs.Add(job);
            }
          }
          isOverlappingMode = CheckOverlappingMode();
        }
      }
    }

    #endregion
    #endregion
  }
}
