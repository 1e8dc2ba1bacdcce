using System;
using System.Linq;
using System.Threading;
using Browser;
using Xunit;

namespace Welnovel.Programs.Tests
{
    // Browser runs once: a later launch (App.Run) writes its request ("Show", "Help", "License"...) into the named
    // GlobalCollection and exits, and the running copy's Changed handler (App.GcChanged) acts on it.
    public class BrowserTests
    {
        [Fact]
        public void ALaterLaunchHandsItsRequestToTheRunningBrowser()
        {
            var name = "Navigator-Tests-" + Guid.NewGuid().ToString("N");
            using (var running = new GlobalCollection(name, 4096, 10))
            using (var later = new GlobalCollection(name, 4096, 10))
            using (var changed = new ManualResetEventSlim())
            {
                string show = null;
                running.Changed += (sender, args) =>
                {
                    show = args.Collection.FirstOrDefault(pair => pair.Key == "Show").Value;
                    changed.Set();
                };

                later["Show"] = "1";

                Assert.True(changed.Wait(5000));
                Assert.Equal("1", show);
                running["Show"] = string.Empty;
                Assert.Equal(string.Empty, later["Show"]);
            }
        }
    }
}
