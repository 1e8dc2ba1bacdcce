using System.Net;
using Welnovel.RouteHelper;
using Xunit;

namespace Welnovel.Base.Tests
{
    public class RouteTests
    {
        [Fact]
        public void RouteToTheInstrumentSubnetGoesThroughTheInjectedExecutor()
        {
            string file = null, arguments = null;
            // The injected executor records the call instead of running it, so the system's routes
            // are not changed.
            Route.InitSystemExecutor((f, a, wait) =>
            {
                file = f;
                arguments = a;
                return true;
            });
            try
            {
                Assert.True(Route.Add(IPAddress.Parse("10.1.2.3"), IPAddress.Loopback, true));

                Assert.Equal("Route", file);
                Assert.Equal("add -p 10.1.2.0 mask 255.255.255.0 127.0.0.1", arguments);
            }
            finally
            {
                // Reset so later routes are not sent to this recording executor.
                Route.InitSystemExecutor(null);
            }
        }
    }
}
