/*
 * Command subclass adding no members, usable as a separate type.
 */
using Welnovel.Panel.CommonPM3;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    internal class VirtualCommand : Command
    {
    }
}
