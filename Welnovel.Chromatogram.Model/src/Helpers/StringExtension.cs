namespace Welnovel.Chromatogram.Model.Helpers
{
    public static class StringExtension
    {
        /// <summary>
        /// Форма, в которой сравниваются имена веществ: без пробелов по краям и в верхнем регистре,
        /// так что "co2 " и "CO2" - синонимы.
        /// </summary>
        public static string ToSynonym(this string value)
        {
            return (value == null ? string.Empty : value.Trim().Replace("\b", string.Empty)).ToUpperInvariant();
        }
    }
}
