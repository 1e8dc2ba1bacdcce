namespace Welnovel.Panel.PassiveDevices.Thermohygrometer.ModBus
{
    /// <summary>
    /// Framing characters for ASCII packets: ':' starts a packet and CR LF ends it.
    /// </summary>
    internal class ModBusConsts
    {
        /// <summary>
        /// Начальный символ в Ascii посылке
        /// </summary>
        public const string ASCII_BEGIN_SYMBOL = ":";
        public const string ASKII_R = "\r";
        public const string ASKII_N = "\n";

        /// <summary>
        /// Конечные символы в Ascii посылке
        /// </summary>
        public const string ASCII_END_SYMBOL = "\r\n";
    }
}
