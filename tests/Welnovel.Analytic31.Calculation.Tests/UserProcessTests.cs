using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Analytic31.Calculation.Tests
{
    public class UserProcessTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so each test gets its own folder, and Dispose removes
        /// it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "a31userprocess-" + Guid.NewGuid().ToString("N"));

        public UserProcessTests()
        {
            Program.Init();
            // Signed-in user without GLP, as the account manager sets the rights.
            Common.UserRights = Program.View<IUserRights>();
        }

        [Fact]
        public void UserScriptIsCompiledAgainstBaseProcessAndRunsAsAProcess()
        {
            Directory.CreateDirectory(_folder);
            // Verbatim string, so "" stands for one quote in the script.
            File.WriteAllText(Path.Combine(_folder, "Mark.cs"),
@"using Welnovel.Analytic31.CustomProcessBase;
using Welnovel.Chromatogram.Model;
public class Mark : BaseProcess {
    public override void Run(PluginData data, Extras settings, ILog log, System.Threading.Tasks.ParallelOptions parallel)
    {
        data.Package.Chromatogram.Comment = ""user:"" + Id;
    }
}");
            CustomProgramming.InitInstance(_folder);

            // The script is compiled with its Id and Name put in after the class line.
            var process = Assert.Single(CustomProgramming.Instance.Processes);
            var package = new ChromatogramPackage();
            process.Run(new PluginData { Package = package }, new Extras(), Log.Null, new ParallelOptions());

            // The Id the script reads is the one put in at compile time, so it matches the loaded
            // process's Id.
            Assert.Equal("user:" + process.Id, package.Chromatogram.Comment);
        }

        [Fact]
        public void ANewProcessFromTheEditorCompilesAndJoinsAQueue()
        {
            Directory.CreateDirectory(_folder);
            CustomProgramming.InitInstance(_folder);
            ProcessesUtils.Init(new IProcessPlugin[0], new IEditPlugin[0], () => new PluginData(), Enumerable.Empty<string>());

            // The program editor's "new process" starts from the template.
            var info = CustomProgramming.Instance.CreateNewCustomProcess("Новый");
            Assert.NotNull(info.Plugin);
            Assert.Contains(ProcessesUtils.GetQueueProcess(), a => a.Id == info.Id);
            // As Processing.AddProcessExecute adds it to a queue.
            ProcessesUtils.InitProcess(ProcessesUtils.AddProcess(info.Id, new Processes(), 0));
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }
    }
}
