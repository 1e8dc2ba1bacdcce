namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Строка таблицы неопределенности стандарта: для компонента Name в диапазоне концентраций
    /// [Min; Max] неопределенность U = Uk * X + Ub.
    /// </summary>
    public class UncertaintyData
    {
        public string Name { get; set; }

        public double Min { get; set; }

        public double Max { get; set; }

        public double Uk { get; set; }

        public double Ub { get; set; }
    }
}
