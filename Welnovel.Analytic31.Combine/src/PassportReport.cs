namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// One row of the passport report table; every field is preformatted text, so values are
    /// converted to strings before they land here.
    /// </summary>
    public class PassportReport
    {
        /// <summary>
        /// Имя файла
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Методика
        /// </summary>
        public string Method { get; set; }
        /// <summary>
        /// Норма
        /// </summary>
        public string Norm { get; set; }
        /// <summary>
        /// Результат
        /// </summary>
        public string Results { get; set; }
    }
}
