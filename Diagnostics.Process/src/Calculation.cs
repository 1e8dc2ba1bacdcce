/*
 * Runs each configured diagnostic parameter on the package and publishes the result as error bits
 * on the channel's global error bus. Nothing happens unless the data is connected to a panel, and
 * if no bus exists for the channel the bits are simply not published. A failing parameter flagged
 * to reject also marks the chromatogram rejected.
 */
using System.Threading.Tasks;
using Diagnostics.Process.Model;
using Welnovel.Chromatogram.Model;
using Welnovel.GlobalError.Storage;

namespace Diagnostics.Process
{
    static class Calculation
    {
        public static void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            if (!data.IsConnectedToPanel)
                return;

            var chromatogram = data.Package.Chromatogram;
            var diagSettings = new DiagnosticsSettings(settings);

            uint paramsBits = 0;
            uint errorBits = 0;
            foreach (DiagnosticParam param in diagSettings.Params)
            {
                // Inactive parameters still claim their bit here, so a stale error left on that
                // bit is cleared in the update below.
                paramsBits |= (uint) param.Bit;
                if (!param.IsActive)
                    continue;
                param.Process(data);
                if (!param.IsError)
                    continue;
                errorBits |= (uint) param.Bit;
                if (param.RejectChromatogram)
                    chromatogram.IsReject = true;
            }

            GlobalErrorsBus globalErrorsBus = GlobalErrorsBuses.Instance.Get(diagSettings.Channel);
            if (globalErrorsBus != null)
                globalErrorsBus.Update(Welnovel.GlobalError.Storage.GlobalErrorOwner.Analytic, current =>
                    {
                        // Example: current 1100, paramsBits 0110 and errorBits 0010 give 1000
                        // after clearing, then 1010; bits no parameter owns are left untouched.
                        current &= ~paramsBits;
                        return current | errorBits;
                    });
        }
    }
}
