// Stand-in for Energy3Plugin.exe, the energy program (transformer diagnostics by dissolved gases), which is
// not in the repository. Analytic's export (ExportMiddleToEnergy) writes the averaged analysis into the
// program's SQLite database, reads the program's settings from Energy3Plugin.exe.config (the gas names and
// solubility coefficients of App.config here) and starts it with the transformer key as its only argument.
// The stand-in takes that argument and records which transformer it was opened on, in Energy3Plugin.log beside it.
using System;
using System.IO;

namespace Energy3Plugin
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int transformerKey;
            if (args.Length != 1 || !int.TryParse(args[0], out transformerKey))
            {
                Console.Error.WriteLine("Energy3Plugin: a transformer key is expected");
                return 1;
            }
            var line = "Energy3Plugin: transformer " + transformerKey;
            Console.WriteLine(line);
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Energy3Plugin.log"), line + Environment.NewLine);
            return 0;
        }
    }
}
