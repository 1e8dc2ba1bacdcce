/*
 * Holds one integer and three boolean flags as plain properties; nothing checks the range of
 * Percentage.
 */
namespace Welnovel.Panel.Common
{
    public class UPS
    {
        public int Percentage { get; set; } 

        public bool IsPowerOn { get; set; }

        public bool IsBatteryPresent { get; set; }

        public bool IsConnected { get; set; }
    }
}
