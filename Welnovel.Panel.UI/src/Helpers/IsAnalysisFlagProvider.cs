namespace Welnovel.Panel.UI.Helpers
{
    /// <summary>
    /// Whether the instrument is in an analysis stage; set from the stage changes MainControl
    /// receives and read by the mode page before it asks to save an edited method.
    /// </summary>
    public class IsAnalysisFlagProvider
    {
        public static IsAnalysisFlagProvider Istance { get; } = new IsAnalysisFlagProvider();

        public bool IsAnalysis { get; private set; }

        public void SetIsAnalysis(bool isAnalysis)
        {
            IsAnalysis = isAnalysis;
        }
    }
}
