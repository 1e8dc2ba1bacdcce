/*
 * Command-line entry point that converts either an explicit list of method files or every method
 * of a named project.
 */
using System;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.ModeConverter.Helpers;

namespace Welnovel.Panel.ModeConverter
{
    class Program
    {
        static void Main(string[] args)
        {
            // Methods takes precedence, so Project is ignored when both are given. Paths that do
            // not exist are dropped silently.
            if (CommandLine.Methods != null)
            {
                var methods = CommandLine.Methods.Split('|').Where(File.Exists);
                foreach (var method in methods)
                {
                    Converter.Convert(method, Console.WriteLine);
                }
                Console.WriteLine("Methods completed...");
                return;
            }
            if (CommandLine.Project != null)
            {
                // Project mode passes no message callback, so per-file progress and errors are not
                // printed.
                using (var project = ProjectManager.CreateProject(ProjectManager.GetProjectPath(CommandLine.Project)))
                {
                    var methods = project.Methods.Select(m => Path.Combine(project.PathMethods, m));
                    foreach (var method in methods)
                    {
                        Converter.Convert(method);
                    }
                }
                Console.WriteLine("Project completed...");
                return;
            }
            // Without either argument, usage text is printed and the console waits for a key
            // before exiting.
            Console.WriteLine("using: Welnovel.Panel.ModeConverter.exe [Project=\"\"] [Methods=\"\"]");
            Console.WriteLine("Project=\"{0}\\Your Project Name\" - Converts all project methods", Analytic3DataPath.Projects);
            Console.WriteLine("Methods=\"Methods splitted by |\" - Converts methods from list");
            Console.ReadKey();
        }
    }
}
