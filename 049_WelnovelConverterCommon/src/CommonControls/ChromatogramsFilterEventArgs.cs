using System;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Handler signature for chromatogram filter events.
    /// </summary>
    public delegate void ChromatogramsFilterEventHandler(
        object sender, ChromatogramsFilterEventArgs e);
}
