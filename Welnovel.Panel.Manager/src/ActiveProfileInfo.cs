/*
 * Heartbeat record of a running panel: last tick time and process id.
 */
using System;

namespace Welnovel.Panel.Manager
{
    public class ActiveProfileInfo
    {
        public DateTime LastTick { get; set; }
        public int ProcessId { get; set; }
    }
}
