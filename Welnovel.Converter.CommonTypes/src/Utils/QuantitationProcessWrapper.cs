/*
 * Presents the parameters of one process as typed properties over the base GetValue and SetValue
 * helpers. The public constructor binds to a fixed process ID.
 */
namespace Welnovel.Converter.CommonTypes.Utils
{
    public class QuantitationProcessWrapper : CalcProcessBase
    {
        #region Constants, Fields

        private const string PARAM_METHOD_ID = "Method";
        private const string PARAM_ALL_ID = "All";
        private const string PARAM_NORM_ID = "Norm";
        private const string PARAM_STANDARD = "Standard";

        #endregion

        #region Constructors

        protected QuantitationProcessWrapper(Processes processes, string processID)
            : base(processes, processID)
        {
        }

        public QuantitationProcessWrapper(Processes processes)
            : base(processes, "{7F2F198E-5875-4254-82D7-D65813A8B859}")
        {
        }

        #endregion

        #region Properties

        public ProcessesCalculationMethod Method
        {
            get { return (ProcessesCalculationMethod) GetValue<int>(PARAM_METHOD_ID); }
            set { SetValue(PARAM_METHOD_ID, (int) value); }
        }

        public bool All
        {
            // This flag is kept as the text "1" or "0" and read by exact comparison. Only "1"
            // reads as true; any other text, or a missing parameter, reads as false.
            get { return GetValue<string>(PARAM_ALL_ID) == "1"; }
            set { SetValue(PARAM_ALL_ID, value ? "1" : "0"); }
        }

        public double Norm
        {
            // Written as invariant text; a missing parameter reads as 0.0.
            get { return GetValue<double>(PARAM_NORM_ID); }
            set { SetValue(PARAM_NORM_ID, value); }
        }

        public string Standard
        {
            // Null when the parameter is missing.
            get { return GetValue<string>(PARAM_STANDARD); }
            set { SetValue(PARAM_STANDARD, value); }
        }

        #endregion
    }
}
