/*
 * Exposes the parameters of one calculation process as typed properties. Each getter reads the
 * named parameter through the base GetValue, and each setter writes it through SetValue, which
 * adds the parameter when it is absent.
 */
namespace Welnovel.Converter.CommonTypes.Utils
{
    public class CalibrationProcessWrapper : CalcProcessBase
    {
        #region Constants, Fields

        private const string PARAM_METHOD_ID = "Method";
        private const string PARAM_STANDARD_ID = "Standard";
        private const string PARAM_ALL_ID = "All";

        #endregion

        #region Constructors

        protected CalibrationProcessWrapper(Processes processes, string processID)
            : base(processes, processID)
        {
        }

        /// <summary>
        /// The public constructor binds to the process with this fixed ID; the protected one lets a
        /// subclass bind to another ID.
        /// </summary>
        public CalibrationProcessWrapper(Processes processes)
            : base(processes, "{14CBB7E9-4CC6-410B-A3A8-0E2BDA3EAFF8}")
        {
        }

        #endregion

        #region Properties

        public ProcessesCalibrationMethod Method
        {
            // The enum is stored as its integer text, so a value of 2 becomes "2". A missing
            // parameter reads as 0.
            get { return (ProcessesCalibrationMethod) GetValue<int>(PARAM_METHOD_ID); }
            set { SetValue(PARAM_METHOD_ID, (int) value); }
        }

        public string Standard
        {
            get { return GetValue<string>(PARAM_STANDARD_ID); }
            set { SetValue(PARAM_STANDARD_ID, value); }
        }

        public bool All
        {
            get { return GetValue<bool>(PARAM_ALL_ID); }
            set { SetValue(PARAM_ALL_ID, value); }
        }

        #endregion
    }
}
