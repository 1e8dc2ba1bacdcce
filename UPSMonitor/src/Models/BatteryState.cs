/*
 * Plain copy of a received BatteryInfo message that stores the numeric line status as ACLineStatus
 * and keeps the flag bits, life percentage and identifying strings unchanged.
 */
using System;
using SystemPowerTransport;

namespace UPSMonitor.Models
{
    public struct BatteryState
    {
        public ACLineStatus line;
        public UInt32 flag;
        public UInt32 life;
        public string name;
        public string manufacture;
        public string serial;
        public BatteryState(BatteryInfo bi)
        {
            line = (ACLineStatus)bi.Line;
            flag = bi.Flag;
            life = bi.LifePercent;
            name = bi.Name;
            manufacture = bi.Manufacture;
            serial = bi.Serial;
        }
    }
}
