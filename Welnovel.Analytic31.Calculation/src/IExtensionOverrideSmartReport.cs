namespace Welnovel.Analytic31.Calculation
{
    /// <summary>
    /// The same object may come from the Extension module or the Viewer module, so it must not
    /// depend on which one loaded it.
    /// </summary>
    public interface IExtensionOverrideSmartReport: IExtensionSettingsEditor, IControl
    {
        // !тот же объект для того же калькулятора может браться не только из Extension-модуля,
        // но еще и из Viewer-модуля (у него это общий DLL-ник)
        // !если у калькулятора нет расчетов, такой контрол "отрисуется" в любом случае,
        // при этом будет дырка для Smart-отчета
        // !если у калькулятора есть расчеты, то для отчета выберутся все существующие и будут показываться,
        // но если выбрать этот контрол, то он будет показываться всегда
        object GetSmartReportEditControl();
    }
}
