/*
 * Flags enum passed to IPanel.SetModeXml; values combine bitwise, e.g. Config | Cooling = 2 | 16 =
 * 18.
 */
using System;
using System.Runtime.Serialization;
namespace Welnovel.Panel.IPC
{
    [DataContract(Name = "ModeType")]
    [Flags()]
    public enum ModeType
    {
        [EnumMember()]
        Mode = 1,
        [EnumMember()]
        Config = 2,
        [EnumMember()]
        Expert = 4,

        [EnumMember()]
        Ignition = 8,
        [EnumMember()]
        Cooling = 16,
        /// <summary>
        /// 0xFFFF sets the low sixteen bits, covering all five defined flags.
        /// </summary>
        [EnumMember()]
        All = 0xFFFF
    }

}
