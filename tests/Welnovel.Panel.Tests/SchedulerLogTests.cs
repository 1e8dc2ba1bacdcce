using System;
using System.IO;
using System.Linq;
using Welnovel.Panel.Scheduler.Log;
using Xunit;

namespace Welnovel.Panel.Tests
{
    public class SchedulerLogTests
    {
        [Fact]
        public void JournalWrittenByTheWriterIsReadBack()
        {
            // A unique name lets the reader's EndsWith match only this test's folder.
            var name = "Tests" + Guid.NewGuid().ToString("N");
            string folder = null;
            try
            {
                using (var writer = new SchedulerLogWriter(name, "plan.xml", "Connection", "Sampler", "S1"))
                {
                    // An event before any sequence throws, because events belong to a sequence.
                    Assert.Throws<Exception>(() => writer.NewEvent());
                    writer.NewSequence("Run 1");
                    writer.NewEvent().Vial = "5";
                    // The message is attached to the last event, as the read-back check shows.
                    writer.NewMessage("Started");
                }

                using (var reader = new SchedulerLogReader())
                {
                    // The reader lists every log place. Single picks this test's place by its
                    // unique name.
                    var place = reader.LogPlaces.Single(p => p.Path.EndsWith(name));
                    folder = place.Path;
                    var plan = place.Logs.Single().Plan;
                    Assert.Equal("S1", plan.InstrumentSerial);
                    var @event = plan.Sequences.Single().Events.Single();
                    Assert.Equal("5", @event.Vial);
                    Assert.Equal("Started", @event.Messages.Single().Value);
                }
            }
            finally
            {
                // The folder stays null if the reader never found it, and then nothing is deleted.
                if (folder != null)
                {
                    Directory.Delete(folder, true);
                    var logFolder = Path.GetDirectoryName(folder);
                    // The parent log folder is removed only when it is empty, so other logs in it
                    // stay.
                    if (!Directory.EnumerateFileSystemEntries(logFolder).Any()) Directory.Delete(logFolder);
                }
            }
        }

        // A log changed and then deleted before the watcher reloads it has no plan; copying it over
        // the listed entry leaves that entry as it was instead of throwing on the watcher thread.
        [Fact]
        public void ALogWhoseFileIsGoneCopiesNothing()
        {
            var file = Path.GetTempFileName();
            try
            {
                var plan = new Plan();
                plan.Sequences.Add(new Sequence { Run = "Run 1" });
                plan.Save(file);
                var listed = new SchedulerLog(file);

                // This path is never created, so the source log has no plan to copy.
                new SchedulerLog(file + ".gone").CopyTo(listed);

                Assert.Equal("Run 1", listed.Plan.Sequences.Single().Run);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
