namespace Welnovel.Analytic3.UserControls
{
    /// <summary>
    /// Ошибка получения идентификатора оборудования через WMI
    /// </summary>
    public enum WmiError
    {
        None,
        WmiNotRunning,
        AccesDenied,
        Unknown
    }
}
