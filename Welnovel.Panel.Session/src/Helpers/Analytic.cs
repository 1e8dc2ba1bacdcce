/*
 * Holds the name and registry-read install path of one analytic program, both fixed at
 * construction.
 */
namespace Welnovel.Panel.Session.Helpers
{
    public class Analytic
    {
        public Analytic(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; private set; }

        public string Path { get; private set; }
    }
}
