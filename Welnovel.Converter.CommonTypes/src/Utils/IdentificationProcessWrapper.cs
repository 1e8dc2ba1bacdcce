/*
 * Presents the parameters of one process, bound by ID at construction, as typed properties. They
 * are read and written through the base GetValue and SetValue helpers.
 */
namespace Welnovel.Converter.CommonTypes.Utils
{
    public class IdentificationProcessWrapper : CalcProcessBase
    {
        #region Constants, Fields

        private const string PARAM_REPER_ID = "Reper";
        private const string PARAM_USUAL_ID = "Usual";
        private const string PARAM_SCALES_ID = "Scales";

        #endregion

        #region Constructors

        protected IdentificationProcessWrapper(Processes processes, string processID)
            : base(processes, processID)
        {
        }

        /// <summary>
        /// Binds to the process with this fixed ID; the protected constructor accepts any ID for
        /// subclasses.
        /// </summary>
        public IdentificationProcessWrapper(Processes processes)
            : base(processes, "{0FF03B00-34BE-4EF4-BFA2-57326BD71776}")
        {
        }

        #endregion

        #region Properties

        public int Reper
        {
            // A missing parameter reads as 0. Stored text "7" converts to 7 under the invariant
            // culture.
            get { return GetValue<int>(PARAM_REPER_ID); }
            set { SetValue(PARAM_REPER_ID, value); }
        }

        public int Usual
        {
            get { return GetValue<int>(PARAM_USUAL_ID); }
            set { SetValue(PARAM_USUAL_ID, value); }
        }

        public string Scales
        {
            // Null when the parameter is missing.
            get { return GetValue<string>(PARAM_SCALES_ID); }
            set { SetValue(PARAM_SCALES_ID, value); }
        }

        #endregion
    }
}
