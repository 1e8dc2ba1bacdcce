namespace Welnovel.Panel.UI.PowerServiceReference {
    /// <summary>
    /// State of core battery.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Flags()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ChargeStatus", Namespace="http://schemas.datacontract.org/2004/07/PowerMonitor.Interfaces")]
    public enum ChargeStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        High = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Low = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Critical = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Charging = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoSystemBattery = 128,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 255,
    }
    
    /// <summary>
    /// Статус питания системы.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Status", Namespace="http://schemas.datacontract.org/2004/07/PowerMonitor.Interfaces")]
    public enum Status : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Offline = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Online = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 255,
    }
    
    /// <summary>
    /// Service contract of power service.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PowerServiceReference.IPowerService", CallbackContract=typeof(IPowerServiceCallback))]
    public interface IPowerService
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPowerService/Register", ReplyAction="http://tempuri.org/IPowerService/RegisterResponse")]
        void Register();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPowerService/GetSettings", ReplyAction="http://tempuri.org/IPowerService/GetSettingsResponse")]
        Welnovel.Panel.UI.PowerServiceReference.PowerSettings GetSettings();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPowerService/SetSettings", ReplyAction="http://tempuri.org/IPowerService/SetSettingsResponse")]
        void SetSettings(Welnovel.Panel.UI.PowerServiceReference.PowerSettings powerSettings);
    }
    
    /// <summary>
    /// Callback interface for power service.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IPowerServiceCallback {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPowerService/ShutDown", ReplyAction="http://tempuri.org/IPowerService/ShutDownResponse")]
        void ShutDown();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPowerService/UpdateStatus", ReplyAction="http://tempuri.org/IPowerService/UpdateStatusResponse")]
        void UpdateStatus(Welnovel.Panel.UI.PowerServiceReference.PowerItem powerItem);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPowerService/SettingsChanged", ReplyAction="http://tempuri.org/IPowerService/SettingsChangedResponse")]
        void SettingsChanged();
    }
}
