using System.Linq;
using System.Threading;
using UsrModule;
using Welnovel.UsrManagement;
using Xunit;

namespace Welnovel.Passive.Tests
{
    public class UsrManagementTests
    {
        [Fact]
        public void RefreshFindsTheModuleAndReadsItsConfiguration()
        {
            using (new UsrModuleDevice())
            {
                UsrProcessor.SearchAddress = "127.0.0.1";
                UsrManager.Instance.Refresh();
                // Refresh returns before any answer arrives, so this waits up to 5 s for the first
                // one.
                for (int i = 0; i < 50 && UsrManager.Instance.Count == 0; i++) Thread.Sleep(100);

                // under Mono the search response arrives twice, so the module may be listed twice
                Thread.Sleep(300);
                // The list may hold null entries, so the first non-null one is taken.
                var usr = UsrManager.Instance.First(u => u != null);
                Assert.Equal("USR-TCP232", usr.Name);
                Assert.Equal("127.0.0.1", usr.IpAddress.ToString());
                Assert.Equal(20108, usr.Port);
                Assert.Equal("D8B04C123", usr.MacAddress);
            }
        }
    }
}
