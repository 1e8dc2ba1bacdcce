// The arm, dosing and working-mode parts of the settings that Settings.Persistence.cs loads and copies member by member.
using System.Collections.Generic;

namespace AS2MOld
{
    /// <summary>
    /// Positions starts as an empty list rather than null, so reading or adding to it needs no null
    /// check unless null is assigned later.
    /// </summary>
    public class SettingsArmConfig
    {
        public int ArmType { get; set; }
        public int DefaultPos { get; set; }
        public int VialsPerPosition { get; set; }
        public List<int> Positions { get; set; } = new List<int>();
    }

    /// <summary>
    /// ArmType, DefaultPos and Positions repeat the members of SettingsArmConfig, but the two
    /// classes are unrelated types and must be copied member by member.
    /// </summary>
    public class SettingsDosing
    {
        public double ArmTipDelaySec { get; set; }
        public int ArmType { get; set; }
        public int DefaultPos { get; set; }
        public int Mask { get; set; }
        public bool PresenceReagentMessageOff { get; set; }
        public int PumpType { get; set; }
        public List<int> Positions { get; set; } = new List<int>();
    }

    public class SettingsWorkingMode
    {
        public bool Enabled { get; set; }
        public string PeripheryId { get; set; }
        public string SamplerId { get; set; }
    }
}
