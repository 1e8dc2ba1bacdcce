/*
 * Groups an AnalysisProcessor with the project string and Session it was created for, so the
 * manager can look it up by either.
 */
namespace Welnovel.Panel.Analysing
{
    using Welnovel.Converter.Logger;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Session;

    internal class ProcessorBundle
    {
        public string Project { get; set; }
        public AnalysisProcessor Processor { get; set; }
        public Welnovel.Panel.Session.Session Session { get; set; }
    }
}
