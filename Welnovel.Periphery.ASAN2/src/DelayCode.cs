namespace Welnovel.Periphery.ASAN2
{
    /// <summary>
    /// Номера таймеров задержек программы ДАЖ (CompileDelay запускает таймер с этим номером и ждёт
    /// его окончания); таймер 0 - время программы (HSConnection.GetCurTime(0)).
    /// </summary>
    public static class DelayCode
    {
        public const int LiquidMix = 1;
        public const int LiquidMix2 = 2;
        public const int Blowdown = 3;
        public const int Blowdown2 = 4;
        public const int Sampling = 5;
        public const int Sampling2 = 6;
        public const int WaterWash = 7;
    }
}
