/*
 * Carries file-dialog options in and the chosen outcome out. Result keeps the nullable value given
 * to the constructor, and FileName and FileNames are set separately.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public class SystemDialogParam
    {
        public string DefaultExt { get; set; }

        public string Filter { get; set; }

        public string FileName { get; set; }

        public string InitialDirectory { get; set; }

        public bool Multiselect { get; set; }
    }

    public class SystemDialogResult
    {
        public SystemDialogResult(bool? result)
        {
            Result = result;
        }

        public bool? Result { get; private set; }

        public string FileName { get; set; }

        public string[] FileNames { get; set; }
    }
}
