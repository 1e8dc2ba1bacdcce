/*
 * Adds Modbus ASCII framing to ModBusMaster. BuildPacket turns a binary request into ':' +
 * uppercase hex + LRC + CR LF, sent as ASCII bytes. PacketFull lets the connection buffer incoming
 * chunks until they end in CR LF. ParseResponse then strips the framing, splits off the last two
 * hex characters as the LRC, decodes the rest and checks the two against each other.
 */
using System;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Linq;
using Welnovel.VirtualChromatograph.Welratra.Helpers;

namespace Welnovel.VirtualChromatograph.Welratra.ModBus
{
    public class ModBusAscii : ModBusMaster
    {
        public ModBusAscii(ModBusConnection connection, byte targetDeviceId) : base(connection, targetDeviceId)
        {}

        /// <summary>
        /// Пакет считается полным, если он оканчивается символами \r\n
        /// </summary>
        /// <param name="sender">Объект отсылающий сообщение</param>
        /// <param name="data">Полученные (вновь) даннные</param>
        /// <returns>Статус проверки пакета</returns>
        protected override bool PacketFull(object sender, byte[] data)
        {
            if (data == null)
                return false;

            if (data.Length < 2)
                return false;

            // Only the last two bytes of the accumulated buffer are checked, so a frame is taken
            // as complete however it starts.
            if (data[data.Length - 1] != 0x0a)
                return false;
            
            if (data[data.Length - 2] != 0x0d)
                return false;
            
            return true;
        }

        public override byte[] BuildPacket(byte[] data)
        {
            // SoapHexBinary gives two uppercase hex characters per byte, for example {01,03}
            // becomes "0103".
            var hexString = new SoapHexBinary(data.ToArray()).ToString();
            // The checksum pair from CalcLrc goes between the hex payload and the end symbol.
            hexString = string.Format("{0}{1}{2}{3}", ModBusConsts.ASCII_BEGIN_SYMBOL, hexString, CalcLrc(data), ModBusConsts.ASCII_END_SYMBOL);
            return hexString.GetBytes();
        }

        protected override byte[] ParseResponse(byte[] data, out bool isCheckSummCorrect)
        {
            isCheckSummCorrect = false;
            try
            {
                var asString = data.GetString();
                var idxOfBeginSymbol = 0;
                // The first pass drops the leading character. Each later pass cuts everything up
                // to and including the next ':'. The loop ends when no ':' is left, so only the
                // text after the last ':' remains; for example, "xx:0103\r\n" becomes "0103\r\n".
                while (idxOfBeginSymbol >= 0)
                {
                    asString = asString.Substring(idxOfBeginSymbol + 1);
                    idxOfBeginSymbol = asString.IndexOf(ModBusConsts.ASCII_BEGIN_SYMBOL, StringComparison.Ordinal);
                }

                asString = asString.Replace(ModBusConsts.ASCII_BEGIN_SYMBOL, "");
                asString = asString.Replace(ModBusConsts.ASCII_END_SYMBOL, "");
                // With CR LF removed, the final two characters are the received LRC. Math.Max and
                // Math.Min keep Substring in range when the text is shorter than two characters.
                var receivedCheckSumm = asString.Substring(Math.Max(asString.Length - 2, 0), Math.Min(asString.Length, 2));
                asString = asString.Substring(0, Math.Max(asString.Length - 2, 0));

                // Parse throws on an odd length or a non-hex character. The catch then returns
                // null with isCheckSummCorrect still false, which GetResponse reports as
                // ErrorIncorrectCheckSum.
                var value = SoapHexBinary.Parse(asString).Value;

                // The comparison ignores case, so a device that sends lowercase hex still matches
                // the uppercase output of CalcLrc.
                isCheckSummCorrect = receivedCheckSumm.Equals(CalcLrc(value),
                    StringComparison.InvariantCultureIgnoreCase);
                return value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Рассчитывает контрольную сумму данных для ASCII формата
        /// </summary>
        /// <param name="data">Данные над которыми проводится операция</param>
        /// <returns>Полученное значение в шестнадцатиричном виде</returns>
        public static string CalcLrc(byte[] data)
        {
            var sum = (byte)0;

            foreach (var t in data)
            {
                // The byte sum wraps modulo 256.
                sum += t;
            }

            // Takes the two's complement, so the data bytes plus the LRC sum to zero modulo 256.
            // For {01,03,00,00,00,0A} the sum is 0x0E and the LRC is "F2". A sum of 0 gives 0x100,
            // which the cast turns into "00".
            sum = (byte)(0X100 - sum);

            return new SoapHexBinary(new[] { sum }).ToString();
        }
    }
}
