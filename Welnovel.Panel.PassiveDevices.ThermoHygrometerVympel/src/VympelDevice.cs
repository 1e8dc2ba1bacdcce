using System;

namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel
{
    internal static class VympelDevice
    {
        /// <summary>
        /// The device clock counts seconds since 1970-01-01 UTC; shown in local time.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTimeStamp).ToLocalTime();
        }
    }
}
