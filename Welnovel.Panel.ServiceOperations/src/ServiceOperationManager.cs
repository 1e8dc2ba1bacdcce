/*
 * Builds, once, one default instance of every concrete ServiceOperationEvent subclass in this
 * assembly by reflection, and exposes them as a sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Welnovel.Panel.ServiceOperations
{
    public static class ServiceOperationManager
    {
        private static readonly List<ServiceOperationEvent> _events = new List<ServiceOperationEvent>();

        static ServiceOperationManager()
        {
            // Each type needs a public parameterless constructor; otherwise the static constructor
            // throws and the class cannot be used.
            _events =
                Assembly.GetAssembly(typeof(ServiceOperationManager))
                        .GetTypes()
                        .Select(type => type)
                        .Where(t => !t.IsInterface && !t.IsAbstract && typeof(ServiceOperationEvent).IsAssignableFrom(t))
                        .Select(System.Activator.CreateInstance)
                        .OfType<ServiceOperationEvent>().ToList();
        }
        public static IEnumerable<ServiceOperationEvent> Events { get { return _events; } }
    }
}
