/// <summary>
/// Служба монитора ИБП (UpsMonitorClient): показать или скрыть его главное окно.
/// </summary>
[System.ServiceModel.ServiceContract]
public interface IUpsMonitor
{
    [System.ServiceModel.OperationContract]
    void ShowMainWindow();

    [System.ServiceModel.OperationContract]
    void HideMainWindow();
}
