/*
 * Plain settable record pairing an unsigned error code with project, chromatogram, parameter and
 * session identifier strings.
 */
namespace Diagnostics.Process
{
    public class AnalyticGlobalError
    {
        public string Project { get; set; }
        public uint ErrorCode { get; set; }
        public string Chromatogram { get; set; }
        public string ParamId { get; set; }
        public string SessionId { get; set; }
    }
}
