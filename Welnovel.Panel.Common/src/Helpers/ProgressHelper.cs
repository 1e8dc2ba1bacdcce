/*
 * Relays progress to one registered viewer; with none, reading gives 0 and writes are dropped.
 * Registering again replaces the viewer, and registering null detaches it.
 */
namespace Welnovel.Panel.Common.Helpers
{
    public static class ProgressHelper
    {
        static IProgressViewer _viewer;

        public static void RegisterProgressViewer(IProgressViewer viewer)
        {
            _viewer = viewer;
        }

        public static double Percents 
        {
            get
            {
                return _viewer == null ? 0.0d : _viewer.Percents;
            }
            set
            {
                if (_viewer == null)
                {
                    return;
                }
                _viewer.Percents = value;
            }
        }
    }
}
