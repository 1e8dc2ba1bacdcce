namespace Welnovel.Panel.UI.PowerServiceReference
{
    /// <summary>
    /// UPS state reported by the power service.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PowerItem", Namespace="http://schemas.datacontract.org/2004/07/PowerMonitor")]
    public class PowerItem
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Welnovel.Panel.UI.PowerServiceReference.Status Status { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Percents { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.TimeSpan LifeTimeRemaining { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Welnovel.Panel.UI.PowerServiceReference.ChargeStatus ChargeStatus { get; set; }
    }

    /// <summary>
    /// Settings of the power service.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PowerSettings", Namespace="http://schemas.datacontract.org/2004/07/PowerMonitor")]
    public class PowerSettings
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double ShutdownTimeOut { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Welnovel.Panel.UI.PowerServiceReference.PowerDeviceType DeviceType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Welnovel.Panel.UI.PowerServiceReference.ConnectionParameters ConnectionParameters { get; set; }
    }

    /// <summary>
    /// Port of the UPS.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConnectionParameters", Namespace="http://schemas.datacontract.org/2004/07/PowerMonitor")]
    public class ConnectionParameters
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ComPort { get; set; }
    }
}
