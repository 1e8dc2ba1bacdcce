namespace Welnovel.Analytic31.WcfPanelConnection.Panel2
{
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Channel3DParams", Namespace="http://schemas.datacontract.org/2004/07/Welnovel.Panel.IPC")]
    [System.SerializableAttribute()]
    public class Channel3DParams : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CountPerScanField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double EndScanField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private FixChannel[] FixChannelsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double StartScanField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double StartTimeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CountPerScan {
            get {
                return this.CountPerScanField;
            }
            set {
                if ((this.CountPerScanField.Equals(value) != true)) {
                    this.CountPerScanField = value;
                    this.RaisePropertyChanged("CountPerScan");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double EndScan {
            get {
                return this.EndScanField;
            }
            set {
                if ((this.EndScanField.Equals(value) != true)) {
                    this.EndScanField = value;
                    this.RaisePropertyChanged("EndScan");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public FixChannel[] FixChannels {
            get {
                return this.FixChannelsField;
            }
            set {
                if ((object.ReferenceEquals(this.FixChannelsField, value) != true)) {
                    this.FixChannelsField = value;
                    this.RaisePropertyChanged("FixChannels");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double StartScan {
            get {
                return this.StartScanField;
            }
            set {
                if ((this.StartScanField.Equals(value) != true)) {
                    this.StartScanField = value;
                    this.RaisePropertyChanged("StartScan");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double StartTime {
            get {
                return this.StartTimeField;
            }
            set {
                if ((this.StartTimeField.Equals(value) != true)) {
                    this.StartTimeField = value;
                    this.RaisePropertyChanged("StartTime");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FixChannel", Namespace="http://schemas.datacontract.org/2004/07/Welnovel.Panel.IPC")]
    [System.SerializableAttribute()]
    public class FixChannel : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double ChannelWidthField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double WaveLengthField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double ChannelWidth {
            get {
                return this.ChannelWidthField;
            }
            set {
                if ((this.ChannelWidthField.Equals(value) != true)) {
                    this.ChannelWidthField = value;
                    this.RaisePropertyChanged("ChannelWidth");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double WaveLength {
            get {
                return this.WaveLengthField;
            }
            set {
                if ((this.WaveLengthField.Equals(value) != true)) {
                    this.WaveLengthField = value;
                    this.RaisePropertyChanged("WaveLength");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PassportInfo", Namespace="http://schemas.datacontract.org/2004/07/Welnovel.Panel.IPC")]
    [System.SerializableAttribute()]
    public class PassportInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AnalystField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ModifyChromatogramNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte PurposeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double SampleDilutionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SampleNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double SampleVolumeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime SamplingDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SamplingPlaceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ShouldBeAppliedField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Analyst {
            get {
                return this.AnalystField;
            }
            set {
                if ((object.ReferenceEquals(this.AnalystField, value) != true)) {
                    this.AnalystField = value;
                    this.RaisePropertyChanged("Analyst");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ModifyChromatogramName {
            get {
                return this.ModifyChromatogramNameField;
            }
            set {
                if ((this.ModifyChromatogramNameField.Equals(value) != true)) {
                    this.ModifyChromatogramNameField = value;
                    this.RaisePropertyChanged("ModifyChromatogramName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte Purpose {
            get {
                return this.PurposeField;
            }
            set {
                if ((this.PurposeField.Equals(value) != true)) {
                    this.PurposeField = value;
                    this.RaisePropertyChanged("Purpose");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double SampleDilution {
            get {
                return this.SampleDilutionField;
            }
            set {
                if ((this.SampleDilutionField.Equals(value) != true)) {
                    this.SampleDilutionField = value;
                    this.RaisePropertyChanged("SampleDilution");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SampleName {
            get {
                return this.SampleNameField;
            }
            set {
                if ((object.ReferenceEquals(this.SampleNameField, value) != true)) {
                    this.SampleNameField = value;
                    this.RaisePropertyChanged("SampleName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double SampleVolume {
            get {
                return this.SampleVolumeField;
            }
            set {
                if ((this.SampleVolumeField.Equals(value) != true)) {
                    this.SampleVolumeField = value;
                    this.RaisePropertyChanged("SampleVolume");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime SamplingDate {
            get {
                return this.SamplingDateField;
            }
            set {
                if ((this.SamplingDateField.Equals(value) != true)) {
                    this.SamplingDateField = value;
                    this.RaisePropertyChanged("SamplingDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SamplingPlace {
            get {
                return this.SamplingPlaceField;
            }
            set {
                if ((object.ReferenceEquals(this.SamplingPlaceField, value) != true)) {
                    this.SamplingPlaceField = value;
                    this.RaisePropertyChanged("SamplingPlace");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShouldBeApplied {
            get {
                return this.ShouldBeAppliedField;
            }
            set {
                if ((this.ShouldBeAppliedField.Equals(value) != true)) {
                    this.ShouldBeAppliedField = value;
                    this.RaisePropertyChanged("ShouldBeApplied");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ChromatographEmergencyInfo", Namespace="http://schemas.datacontract.org/2004/07/Welnovel.Panel.IPC")]
    [System.SerializableAttribute()]
    public class ChromatographEmergencyInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DeviceErrorField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int Flag1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int Flag2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int Flag3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int Reserved1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int Reserved2Field;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DeviceError {
            get {
                return this.DeviceErrorField;
            }
            set {
                if ((this.DeviceErrorField.Equals(value) != true)) {
                    this.DeviceErrorField = value;
                    this.RaisePropertyChanged("DeviceError");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Flag1 {
            get {
                return this.Flag1Field;
            }
            set {
                if ((this.Flag1Field.Equals(value) != true)) {
                    this.Flag1Field = value;
                    this.RaisePropertyChanged("Flag1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Flag2 {
            get {
                return this.Flag2Field;
            }
            set {
                if ((this.Flag2Field.Equals(value) != true)) {
                    this.Flag2Field = value;
                    this.RaisePropertyChanged("Flag2");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Flag3 {
            get {
                return this.Flag3Field;
            }
            set {
                if ((this.Flag3Field.Equals(value) != true)) {
                    this.Flag3Field = value;
                    this.RaisePropertyChanged("Flag3");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Reserved1 {
            get {
                return this.Reserved1Field;
            }
            set {
                if ((this.Reserved1Field.Equals(value) != true)) {
                    this.Reserved1Field = value;
                    this.RaisePropertyChanged("Reserved1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Reserved2 {
            get {
                return this.Reserved2Field;
            }
            set {
                if ((this.Reserved2Field.Equals(value) != true)) {
                    this.Reserved2Field = value;
                    this.RaisePropertyChanged("Reserved2");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ChannelDataFormat", Namespace="http://schemas.datacontract.org/2004/07/Welnovel.Panel.IPC")]
    public enum ChannelDataFormat {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Double = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Single = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Panel2.IPanel", CallbackContract=typeof(IPanelCallback))]
    public interface IPanel {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetVersion", ReplyAction="http://tempuri.org/IPanel/GetVersionResponse")]
        int GetVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetState", ReplyAction="http://tempuri.org/IPanel/GetStateResponse")]
        Welnovel.Analytic31.WcfPanelConnection.Panel2.PanelState GetState();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetModeText", ReplyAction="http://tempuri.org/IPanel/GetModeTextResponse")]
        string GetModeText();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetModeXml", ReplyAction="http://tempuri.org/IPanel/GetModeXmlResponse")]
        string GetModeXml();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/SetModeXml", ReplyAction="http://tempuri.org/IPanel/SetModeXmlResponse")]
        void SetModeXml(string mode, Welnovel.Analytic31.WcfPanelConnection.Panel2.ModeType modeType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/Show", ReplyAction="http://tempuri.org/IPanel/ShowResponse")]
        void Show();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/Start", ReplyAction="http://tempuri.org/IPanel/StartResponse")]
        void Start(bool force);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/Stop", ReplyAction="http://tempuri.org/IPanel/StopResponse")]
        void Stop();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/StopEx", ReplyAction="http://tempuri.org/IPanel/StopExResponse")]
        void StopEx(bool force);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetEnvironment", ReplyAction="http://tempuri.org/IPanel/GetEnvironmentResponse")]
        Welnovel.Analytic31.WcfPanelConnection.Panel2.PanelEnvironment GetEnvironment();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetChannels", ReplyAction="http://tempuri.org/IPanel/GetChannelsResponse")]
        Welnovel.Analytic31.WcfPanelConnection.Panel2.PanelChannel[] GetChannels();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetMsdFileName", ReplyAction="http://tempuri.org/IPanel/GetMsdFileNameResponse")]
        string GetMsdFileName();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetMsdScanCount", ReplyAction="http://tempuri.org/IPanel/GetMsdScanCountResponse")]
        int GetMsdScanCount();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetProfileName", ReplyAction="http://tempuri.org/IPanel/GetProfileNameResponse")]
        string GetProfileName();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetIsMsdExists", ReplyAction="http://tempuri.org/IPanel/GetIsMsdExistsResponse")]
        bool GetIsMsdExists();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetAnalysisTme", ReplyAction="http://tempuri.org/IPanel/GetAnalysisTmeResponse")]
        double GetAnalysisTme();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetDuration", ReplyAction="http://tempuri.org/IPanel/GetDurationResponse")]
        double GetDuration();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetIsAnalysis", ReplyAction="http://tempuri.org/IPanel/GetIsAnalysisResponse")]
        bool GetIsAnalysis();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetIsSchedulerActive", ReplyAction="http://tempuri.org/IPanel/GetIsSchedulerActiveResponse")]
        bool GetIsSchedulerActive();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetSchedulerFileName", ReplyAction="http://tempuri.org/IPanel/GetSchedulerFileNameResponse")]
        string GetSchedulerFileName();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/Register", ReplyAction="http://tempuri.org/IPanel/RegisterResponse")]
        void Register();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetPassportInfo", ReplyAction="http://tempuri.org/IPanel/GetPassportInfoResponse")]
        Welnovel.Analytic31.WcfPanelConnection.Panel2.PassportInfo GetPassportInfo();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/SetCurrentChromatogram", ReplyAction="http://tempuri.org/IPanel/SetCurrentChromatogramResponse")]
        void SetCurrentChromatogram(string chromatogramFileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetProcessId", ReplyAction="http://tempuri.org/IPanel/GetProcessIdResponse")]
        int GetProcessId();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/ProcessCommandEx", ReplyAction="http://tempuri.org/IPanel/ProcessCommandExResponse")]
        bool ProcessCommandEx(int command, int commandParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetData", ReplyAction="http://tempuri.org/IPanel/GetDataResponse")]
        string GetData(string query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetPanelVersion", ReplyAction="http://tempuri.org/IPanel/GetPanelVersionResponse")]
        System.Version GetPanelVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/StartScheduler", ReplyAction="http://tempuri.org/IPanel/StartSchedulerResponse")]
        void StartScheduler();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/StopScheduler", ReplyAction="http://tempuri.org/IPanel/StopSchedulerResponse")]
        void StopScheduler(string explanation);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/PauseScheduler", ReplyAction="http://tempuri.org/IPanel/PauseSchedulerResponse")]
        void PauseScheduler();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetEmergencyInfo", ReplyAction="http://tempuri.org/IPanel/GetEmergencyInfoResponse")]
        Welnovel.Analytic31.WcfPanelConnection.Panel2.ChromatographEmergencyInfo GetEmergencyInfo();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/GetSchedulerStatus", ReplyAction="http://tempuri.org/IPanel/GetSchedulerStatusResponse")]
        ushort GetSchedulerStatus();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/FillPassportInfo", ReplyAction="http://tempuri.org/IPanel/FillPassportInfoResponse")]
        bool FillPassportInfo(Welnovel.Analytic31.WcfPanelConnection.Panel2.PassportInfo passportInfo);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IPanelCallback {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/OnStart", ReplyAction="http://tempuri.org/IPanel/OnStartResponse")]
        void OnStart();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/OnStop", ReplyAction="http://tempuri.org/IPanel/OnStopResponse")]
        void OnStop();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/OnStopEx", ReplyAction="http://tempuri.org/IPanel/OnStopExResponse")]
        void OnStopEx(Welnovel.Analytic31.WcfPanelConnection.Panel2.PanelChannel[] channels, System.Nullable<int> msdScanCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/OnUpdate", ReplyAction="http://tempuri.org/IPanel/OnUpdateResponse")]
        void OnUpdate(Welnovel.Analytic31.WcfPanelConnection.Panel2.PanelChannel[] channels, System.Nullable<int> msdScanCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/OnRecompose", ReplyAction="http://tempuri.org/IPanel/OnRecomposeResponse")]
        void OnRecompose();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/OnShutDown", ReplyAction="http://tempuri.org/IPanel/OnShutDownResponse")]
        void OnShutDown();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanel/ProcessCommand", ReplyAction="http://tempuri.org/IPanel/ProcessCommandResponse")]
        bool ProcessCommand(string command);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ModeType", Namespace="http://schemas.datacontract.org/2004/07/Welnovel.Panel.IPC")]
    [System.FlagsAttribute()]
    public enum ModeType {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mode = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Config = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Expert = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ignition = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cooling = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        All = 65535,
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PanelClient : System.ServiceModel.DuplexClientBase<IPanel>, IPanel {
        
        public PanelClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public PanelClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public PanelClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public PanelClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public PanelClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public int GetVersion() {
            return base.Channel.GetVersion();
        }
        
        public Welnovel.Analytic31.WcfPanelConnection.Panel2.PanelState GetState() {
            return base.Channel.GetState();
        }
        
        public string GetModeText() {
            return base.Channel.GetModeText();
        }
        
        public string GetModeXml() {
            return base.Channel.GetModeXml();
        }
        
        public void SetModeXml(string mode, Welnovel.Analytic31.WcfPanelConnection.Panel2.ModeType modeType) {
            base.Channel.SetModeXml(mode, modeType);
        }
        
        public void Show() {
            base.Channel.Show();
        }
        
        public void Start(bool force) {
            base.Channel.Start(force);
        }
        
        public void Stop() {
            base.Channel.Stop();
        }
        
        public void StopEx(bool force) {
            base.Channel.StopEx(force);
        }
        
        public Welnovel.Analytic31.WcfPanelConnection.Panel2.PanelEnvironment GetEnvironment() {
            return base.Channel.GetEnvironment();
        }
        
        public Welnovel.Analytic31.WcfPanelConnection.Panel2.PanelChannel[] GetChannels() {
            return base.Channel.GetChannels();
        }
        
        public string GetMsdFileName() {
            return base.Channel.GetMsdFileName();
        }
        
        public int GetMsdScanCount() {
            return base.Channel.GetMsdScanCount();
        }
        
        public string GetProfileName() {
            return base.Channel.GetProfileName();
        }
        
        public bool GetIsMsdExists() {
            return base.Channel.GetIsMsdExists();
        }
        
        public double GetAnalysisTme() {
            return base.Channel.GetAnalysisTme();
        }
        
        public double GetDuration() {
            return base.Channel.GetDuration();
        }
        
        public bool GetIsAnalysis() {
            return base.Channel.GetIsAnalysis();
        }
        
        public bool GetIsSchedulerActive() {
            return base.Channel.GetIsSchedulerActive();
        }
        
        public string GetSchedulerFileName() {
            return base.Channel.GetSchedulerFileName();
        }
        
        public void Register() {
            base.Channel.Register();
        }
        
        public Welnovel.Analytic31.WcfPanelConnection.Panel2.PassportInfo GetPassportInfo() {
            return base.Channel.GetPassportInfo();
        }
        
        public void SetCurrentChromatogram(string chromatogramFileName) {
            base.Channel.SetCurrentChromatogram(chromatogramFileName);
        }
        
        public int GetProcessId() {
            return base.Channel.GetProcessId();
        }
        
        public bool ProcessCommandEx(int command, int commandParameter) {
            return base.Channel.ProcessCommandEx(command, commandParameter);
        }
        
        public string GetData(string query) {
            return base.Channel.GetData(query);
        }
        
        public System.Version GetPanelVersion() {
            return base.Channel.GetPanelVersion();
        }
        
        public void StartScheduler() {
            base.Channel.StartScheduler();
        }
        
        public void StopScheduler(string explanation) {
            base.Channel.StopScheduler(explanation);
        }
        
        public void PauseScheduler() {
            base.Channel.PauseScheduler();
        }
        
        public Welnovel.Analytic31.WcfPanelConnection.Panel2.ChromatographEmergencyInfo GetEmergencyInfo() {
            return base.Channel.GetEmergencyInfo();
        }
        
        public ushort GetSchedulerStatus() {
            return base.Channel.GetSchedulerStatus();
        }
        
        public bool FillPassportInfo(Welnovel.Analytic31.WcfPanelConnection.Panel2.PassportInfo passportInfo) {
            return base.Channel.FillPassportInfo(passportInfo);
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PanelStage", Namespace="http://schemas.datacontract.org/2004/07/Welnovel.Panel.IPC")]
    public enum PanelStage {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Null = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Preparation = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Waiting = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Firing = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ready = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BlowingPreparation = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Blowing = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Economy = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cooling = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Analysis = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FatalError = 10,
    }
}
