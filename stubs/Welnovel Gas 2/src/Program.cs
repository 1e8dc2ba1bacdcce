// Stand-in for "Welnovel Gas 2.exe", the external program that calculates the gas properties of
// GOST 31369/31371 from the chromatograms CalcGas names. It does no calculation: it writes the
// switches it was started with (/C= /P= /I= /N= /S= /A /O= /D /M=), one a line, to
// "Welnovel Gas 2.args" in its working directory (the program's folder, as CalcGas starts it).
using System.IO;

namespace WelnovelGas2
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            File.WriteAllLines(Path.Combine(Directory.GetCurrentDirectory(), "Welnovel Gas 2.args"), args);
            return 0;
        }
    }
}
