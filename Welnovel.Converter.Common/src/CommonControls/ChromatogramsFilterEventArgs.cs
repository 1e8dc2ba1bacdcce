using System;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Handler signature for chromatogram filter events.
    /// </summary>
    public delegate void ChromatogramsFilterEventHandler(
        object sender, ChromatogramsFilterEventArgs e);

    /// <summary>
    /// Asks whether one chromatogram is shown; it is unless a handler sets Accepted to false.
    /// </summary>
    public class ChromatogramsFilterEventArgs : EventArgs
    {
        public ChromatogramsFilterEventArgs(ChromatogramBase chromatogram)
        {
            Chromatogram = chromatogram;
            Accepted = true;
        }

        public ChromatogramBase Chromatogram { get; private set; }

        public bool Accepted { get; set; }
    }
}
