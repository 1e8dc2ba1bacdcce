/*
 * Presents the numeric and flag parameters of one process as typed properties. Getters convert the
 * stored text with the invariant culture, and setters write it back the same way, adding any
 * parameter that is absent. Unlike the sibling wrappers, both constructors here are public.
 */
namespace Welnovel.Converter.CommonTypes.Utils
{
    public class IntegrationProcessWrapper : CalcProcessBase
    {
        #region Constants, Fields

        private const string PARAM_WIDTH1_ID = "Width1";
        private const string PARAM_WIDTH2_ID = "Width2";
        private const string PARAM_BASE_ID = "Base";
        private const string PARAM_RIDER_ID = "Rider";
        private const string PARAM_ADJUSTRIDERS_ID = "AdjustRiders";

        private const string PARAM_MINTIME_ID = "MinTime";
        private const string PARAM_MINAREA_ID = "MinArea";
        private const string PARAM_MINHEIGHT_ID = "MinHeight";
        private const string PARAM_MINWIDTH_ID = "MinWidth";

        #endregion

        #region Constructors

        /// <summary>
        /// Binds to any process ID, for callers that use these parameters under another process.
        /// </summary>
        public IntegrationProcessWrapper(Processes processes, string processID)
            : base(processes, processID)
        {
        }

        public IntegrationProcessWrapper(Processes processes)
            : base(processes, "{D9768510-C8A7-48A5-9FA3-86F5A097C76F}")
        {
        }
        #endregion

        #region Properties

        public double Width1
        {
            // Doubles round-trip through invariant text, so 0.5 is stored as "0.5" whatever the
            // current culture. A missing parameter reads as 0.0.
            get { return GetValue<double>(PARAM_WIDTH1_ID); }
            set { SetValue(PARAM_WIDTH1_ID, value); }
        }

        public double Width2
        {
            get { return GetValue<double>(PARAM_WIDTH2_ID); }
            set { SetValue(PARAM_WIDTH2_ID, value); }
        }

        public double Base
        {
            get { return GetValue<double>(PARAM_BASE_ID); }
            set { SetValue(PARAM_BASE_ID, value); }
        }

        public double Rider
        {
            get { return GetValue<double>(PARAM_RIDER_ID); }
            set { SetValue(PARAM_RIDER_ID, value); }
        }

        public bool AdjustRiders
        {
            // Read through Convert.ChangeType to bool, so the stored text must be a form that
            // conversion accepts, such as "True" or "False".
            get { return GetValue<bool>(PARAM_ADJUSTRIDERS_ID); }
            set { SetValue(PARAM_ADJUSTRIDERS_ID, value); }
        }

        /// <summary>
        /// The four minimum thresholds are independent parameters, and each reads 0.0 when absent.
        /// </summary>
        public double MinWidth
        {
            get { return GetValue<double>(PARAM_MINWIDTH_ID); }
            set { SetValue(PARAM_MINWIDTH_ID, value); }
        }

        public double MinHeight
        {
            get { return GetValue<double>(PARAM_MINHEIGHT_ID); }
            set { SetValue(PARAM_MINHEIGHT_ID, value); }
        }

        public double MinTime
        {
            get { return GetValue<double>(PARAM_MINTIME_ID); }
            set { SetValue(PARAM_MINTIME_ID, value); }
        }

        public double MinArea
        {
            get { return GetValue<double>(PARAM_MINAREA_ID); }
            set { SetValue(PARAM_MINAREA_ID, value); }
        }

        #endregion
    }
}
