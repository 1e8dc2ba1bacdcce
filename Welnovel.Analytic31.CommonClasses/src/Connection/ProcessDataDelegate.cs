namespace Welnovel.Analytic31.CommonClasses.Connection
{
    /// <summary>
    /// Событие окончания обработки данных панели
    /// </summary>
    public delegate void ProcessDataDelegate(object sender, bool finish);
}
