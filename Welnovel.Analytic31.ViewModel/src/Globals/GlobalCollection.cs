namespace Welnovel.Analytic31.ViewModel.Globals
{
    /// <summary>
    /// Делегат
    /// </summary>
    public delegate void GlobalCommunicationEventHandler( GlobalCommunication sender, GlobalCommunicationEventArgs e );
}
