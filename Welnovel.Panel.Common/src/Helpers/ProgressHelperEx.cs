/*
 * The same relay as ProgressHelper, but for an IProgressViewerEx, with its own registration and a
 * Title. Without a viewer, Percents reads 0, Title reads null, and writes are ignored.
 */
namespace Welnovel.Panel.Common.Helpers
{
    public static class ProgressHelperEx
    {
        static IProgressViewerEx _viewer;

        /// <summary>
        /// Replaces any earlier viewer; passing null detaches it.
        /// </summary>
        public static void RegisterProgressViewer(IProgressViewerEx viewer)
        {
            _viewer = viewer;
        }

        public static double Percents
        {
            get { return _viewer == null ? 0.0d : _viewer.PercentsEx; }
            set
            {
                if (_viewer == null)
                {
                    return;
                }
                _viewer.PercentsEx = value;
            }
        }

        public static string Title
        {
            get { return _viewer == null ? null : _viewer.TitleEx; }
            set
            {
                if (_viewer == null)
                {
                    return;
                }
                _viewer.TitleEx = value;
            }
        }
    }
}
