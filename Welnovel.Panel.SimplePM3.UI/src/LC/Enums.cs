/*
 * Option sets for liquid-chromatograph outputs and valves, each converted through
 * ResourceEnumConverter, with implicit values in declaration order.
 */
using System.ComponentModel;
using Welnovel.Panel.SimplePM3.UI.Helpers;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ValvePosition
    {
        PositionA,
        PositionB
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ExtSwitch
    {
        Off,
        On,
        /// <summary>
        /// Ignore is 2 here, but it is 3 in SwitchState because Pulse comes before it there.
        /// </summary>
        Ignore,
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum SwitchState
    {
        Off,
        On,
        Pulse,
        Ignore
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum MarkOut
    {
        ContactOpened,
        ContactClosed,
        Ignore,
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum MarkoutState
    {
        /// <summary>
        /// The order is reversed from MarkOut: ContactClose is 0 here, while ContactOpened is 0
        /// there. A direct cast between the two enums swaps the contact states.
        /// </summary>
        ContactClose,
        ContactOpen,
        Pulse,
        Ignore
    }
}
