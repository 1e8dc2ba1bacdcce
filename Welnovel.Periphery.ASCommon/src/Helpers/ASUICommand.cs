/*
 * Lists the command kinds that tag UI data exchanges, stored in ASUIData.Id.
 */
namespace Welnovel.Periphery.ASCommon.Helpers
{
    public enum ASUICommand
    {
        /// <summary>
        /// AddMode is zero and the others follow as 1 to 16, so reordering members shifts their
        /// values.
        /// </summary>
        AddMode = 0,
        DeleteMode,
        SamplePreparationPartAdd,
        SamplePreparationPartRemove,
        SamplePreparationPlay,
        InsertMode,
        Refresh,
        IsBusy,
        Service,
        ServiceData,
        DownloadMode,
        UploadMode,
        Apply2All,
        Calibrate,
        UpdateSettings,
        DiagramData,
        CurrentTime
    }
}
