/*
 * A serializable clipboard payload. Each ChromatogramBuffer lists chromatogram strings together
 * with the project path and plugin id they belong to, and ChromatogramBuffers groups several of
 * them.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Converter.CommonTypes
{
    [Serializable]
    public class ChromatogramBuffer
    {
        private readonly List<string> _chromatograms = new List<string>();

        public List<string> Chromatograms
        {
            get { return _chromatograms; }
        }

        public string ProjectPath { get; set; }

        public string PluginId { get; set; }
    }

    [Serializable]
    public class ChromatogramBuffers : List<ChromatogramBuffer>
    {
    }
}
