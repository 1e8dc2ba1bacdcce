using System;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Clean.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Xunit;

namespace Welnovel.Analytic31.Calculation.Tests
{
    /// <summary>
    /// The processes as Analytic 3.1 loads and offers them (Welnovel.Analytic31.ViewModel's LoadProcesses, Processing, PluginsCache).
    /// </summary>
    public class ProcessesTests
    {
        public ProcessesTests()
        {
            Program.Init();
        }

        /// <summary>
        /// CreateDirectory does nothing when the folder exists, so every test can call this.
        /// </summary>
        private static void LoadProcesses(params IProcessPlugin[] processes)
        {
            ProcessesUtils.Init(processes, new IEditPlugin[0], () => new PluginData(), Enumerable.Empty<string>());
            var folder = Path.Combine(Program.Folder, "UserProcess");
            Directory.CreateDirectory(folder);
            CustomProgramming.InitInstance(folder);
        }

        [Fact]
        public void ProcessesOfOtherUsesAreOfferedInTheQueueAndSingleRunMenus()
        {
            PluginsCache.LoadPlugins();
            LoadProcesses(PluginsCache.Processes.ToArray());

            var queue = ProcessesUtils.GetQueueProcess().Select(a => a.Id).ToArray();
            var single = ProcessesUtils.GetSingleProcess().Select(a => a.Id).ToArray();

            // Use Chromatograms (another version's name): into both menus.
            Assert.Contains("Rennodex.Chromatogram.CopyChannel.Process", queue);
            Assert.Contains("Rennodex.Chromatogram.CopyChannel.Process", single);
        }

        [Fact]
        public void PassportFieldsOfTheProcessesAreReadAndKeptInThePluginsCache()
        {
            PluginsCache.LoadPlugins();

            Assert.Empty(PluginsCache.ProcessesErrors);
            // Read back from the saved cache file, so this checks what was written to disk, not
            // only what is in memory.
            var air = Serializer.DeserializeFromCompressedJSON<PluginCache[]>(PluginsCache.SavedPluginsInfoFileName)
                .Single(a => a.Id == "Rennodex.Chromatogram.Air.Process");
            // The fields are kept as one string; "key=...|" is the form a single field takes in
            // it.
            Assert.Contains("key=SampleVolume|", air.PassportFields);
        }

        [Fact]
        public void SampleFieldsOfAProcessAddedToTheQueueBecomePassportFields()
        {
            // The view answers the processes' requests (Welnovel.Analytic31.ViewModel's PluginAction) with the project's passport fields.
            PluginHelper.ActionDelegate = (action, param) => action == PluginHelper.ActionType.AddData
                ? Storage.ProjectSettings.PassportFields.AddUserField(param as Extra) : null;
            LoadProcesses(new global::CalcMassVolume.CalcMassVolume());

            // As Processing.AddProcessExecute does.
            ProcessesUtils.InitProcess(ProcessesUtils.AddProcess("Rennodex.Chromatogram.CalcMassVolume.Id", new Processes(), 0));
            PluginHelper.ActionDelegate = null;

            var density = Storage.ProjectSettings.PassportFields.Fields.Single(a => a.Path == "Density");
            Assert.Equal(PassportValueType.Double, density.ValueType);
            Assert.Equal(720.0, density.DefaultValue);
        }

        [Fact]
        public void CleanKeepsItsUserSettingsWithTheUserAndItsLastRunWithTheProject()
        {
            // As Analytic 3.1 and its console start.
            PluginHelper.ExtrasDelegate = Storage.GetProcessExtras;
            try
            {
                var user = Path.Combine(Program.Folder, "settings.xml");
                var project = Path.Combine(Program.Folder, "project.xml");
                var lastRun = new DateTime(2024, 5, 6);
                // Calculated on a chromatogram of a project.
                var chromatogram = Program.Save("Clean", Program.Chromatogram(1, "Метан", 1))[0];
                Func<PluginData> data = () => new PluginData { Package = new ChromatogramPackage { Chromatogram = { Provider = chromatogram } } };
                // The object is dropped. The test relies on the constructor and setters putting
                // the values into the storages before they are saved.
                new CleanProcessSettings(CleanProcess.Id, data(), new Extras()) { Action = ActionType.Move, EveryCalc = true, LastActionTime = lastRun };
                Storage.UniversalStorage.Save(user);
                Storage.ProjectStorage.Save(project);
                // Changed after saving; these values must not survive the reload below.
                new CleanProcessSettings(CleanProcess.Id, data(), new Extras()) { Action = ActionType.Delete, EveryCalc = false, LastActionTime = DateTime.Now };

                // The next session reads the user's settings and the project.
                Storage.UniversalStorage.Load(user);
                Storage.ProjectStorage.Load(project);
                var settings = new CleanProcessSettings(CleanProcess.Id, data(), new Extras());

                Assert.Equal(ActionType.Move, settings.Action);
                Assert.True(settings.EveryCalc);
                Assert.Equal(lastRun, settings.LastActionTime);
            }
            finally
            {
                PluginHelper.ExtrasDelegate = null;
            }
        }
    }
}
