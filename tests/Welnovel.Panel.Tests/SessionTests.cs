using System.Collections.Generic;
using Welnovel.Panel.Session;
using PanelSession = Welnovel.Panel.Session.Session;
using Xunit;

namespace Welnovel.Panel.Tests
{
    public class SessionTests
    {
        [Fact]
        public void SessionsAreNumberedInOrderAndReportTheirChanges()
        {
            var sessions = new Sessions();
            var first = new PanelSession();
            var second = new PanelSession();
            // Adding numbers sessions from 1 in order, and a session's default name is built from
            // its index.
            sessions.Items.Add(first);
            sessions.Items.Add(second);
            Assert.Equal(2, second.Index);
            Assert.Equal("Session 2", second.Name);

            var changed = new List<string>();
            // Only events raised by the second session are collected, so removing the first shows
            // up only through its renumbering.
            sessions.SessionChanged += (sender, e) => { if (sender == second) changed.Add(e.PropertyName); };
            sessions.Items.Remove(first);

            // The rest move up, and the name follows the index.
            Assert.Equal(1, second.Index);
            Assert.Contains("Name", changed);

            second.Duration = 10;
            Assert.Contains("Duration", changed);
        }
    }
}
