/*
 * Carries six integer values as plain settable properties, with no logic, checks or defaults
 * beyond zero.
 */
namespace Welnovel.Panel.Common
{
    public class EmergencyInfo
    {
        public int Flag1 { get; set; }

        public int Flag2 { get; set; }

        public int Flag3 { get; set; }

        public int DeviceError { get; set; }

        public int Reserved1 { get; set; }

        public int Reserved2 { get; set; }
    }
}
