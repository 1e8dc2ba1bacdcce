namespace Welnovel.Analytic31.GroupProcessing {
    /// <summary>
    /// Ошибка групповой обработки + стринга для юзера
    /// </summary>
    public class GPError {
        /// <summary>
        /// Pairs an error code with the text shown to the user; both are fixed at construction.
        /// </summary>
        public GPError(GroupProcessSettingsErrors err, string errStr) {
            ErrorStr = errStr;
            Error = err;
        }

        public string ErrorStr { get; private set; }
        public GroupProcessSettingsErrors Error { get; private set; }
    }
}
