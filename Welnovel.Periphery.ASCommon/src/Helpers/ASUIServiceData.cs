/*
 * A generic holder of sensor and coordinate values plus a service-mode flag.
 */
namespace Welnovel.Periphery.ASCommon.Helpers
{
    public class ASUIServiceData<T,K>
    {
        public T Sensors { get; set; }
        public K Coordinates { get; set; }

        public bool ServiceMode { get; set; }
    }
}
