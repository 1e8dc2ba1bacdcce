/*
 * Describes one panel channel as written and read by PanelPipeChannelsSaver. Setters are internal,
 * so only this assembly fills it, and Id is rebuilt from Guid on load rather than stored.
 */
using System;

namespace Welnovel.Analytic31.PipePanelConnection
{
    public class PanelPipeChannelInfo
    {
        public int Capacity { get; internal set; }
        public bool IsIntegrable { get; internal set; }
        public double Frequency { get; internal set; }
        public double StartTime { get; internal set; }
        public Guid Guid { get; internal set; }
        public string FileName { get; internal set; }
        public string Name { get; internal set; }
        public string Id { get; internal set; }
        public string Units { get; internal set; }
    }
}
