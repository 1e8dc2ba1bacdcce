using System.Xml.Serialization;

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public class UpsMonitorClient : System.ServiceModel.ClientBase<IUpsMonitor>, IUpsMonitor
{

    public UpsMonitorClient()
    {
    }

    public UpsMonitorClient(string endpointConfigurationName) :
            base(endpointConfigurationName)
    {
    }

    public UpsMonitorClient(string endpointConfigurationName, string remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
    {
    }

    public UpsMonitorClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
    {
    }

    public UpsMonitorClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
            base(binding, remoteAddress)
    {
    }

    public void ShowMainWindow()
    {
        base.Channel.ShowMainWindow();
    }

    public void HideMainWindow()
    {
        base.Channel.HideMainWindow();
    }
}
