using Welnovel.Analytic31.NIST.Classes;

namespace Welnovel.Analytic31.NIST
{
    /// <summary>
    /// The library search shared by the MSD screens, set up from the installed search program on
    /// first use.
    /// </summary>
    public static class Nist
    {
        private static NISTDataBase _instance;

        public static NISTDataBase Instance
        {
            get { return _instance ?? (_instance = new NISTDataBase(null)); }
        }
    }
}
