namespace Welnovel.Panel.UI.PowerServiceReference
{
    /// <summary>
    /// Тип устройства, используемый при выборе режимов обработки UPS
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PowerDeviceType", Namespace="http://schemas.datacontract.org/2004/07/PowerMonitor")]
    public enum PowerDeviceType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Standard = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ippon = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ermak = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Rucelf = 3,
    }
}
