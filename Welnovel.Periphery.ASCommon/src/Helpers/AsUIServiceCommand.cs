/*
 * Carries a service request: the ServicePart to act on, plus an untyped parameter.
 */
namespace Welnovel.Periphery.ASCommon.Helpers
{
    /// <summary>
    /// AsUIServiceCommand
    /// </summary>
    public class AsUIServiceCommand
    {
        public ServicePart Part { get; set; }
        public object Parameter { get; set; }
    }
}
