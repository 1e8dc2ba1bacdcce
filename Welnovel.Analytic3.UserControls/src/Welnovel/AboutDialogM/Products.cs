namespace Welnovel.AboutDialogM
{
    /// <summary>
    /// Продукты, лицензии которых показывает окно «О программе»
    /// </summary>
    public enum Products
    {
        Analytic3,
        NaturalGas2,
        LiquidGas2,
        Energetic2,
        Distilation
    }
}
