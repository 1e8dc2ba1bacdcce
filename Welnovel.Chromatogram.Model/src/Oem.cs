namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Общие настройки.
    /// </summary>
    public static class Oem
    {
        // Компания
        public const string Company = "Rennodex";

        // Компания выпустившая продукт
        public const string CompanyChromatogram = "Rennodex.Chromatogram.";
    }
}
