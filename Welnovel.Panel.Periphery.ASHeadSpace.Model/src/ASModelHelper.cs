// ReSharper disable once CheckNamespace
namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public static class ASModelHelper
    {
        public static Helper Helper { get; private set; }

        /// <summary>
        /// Runs once, before Helper is first used, and creates the single instance that every
        /// caller shares.
        /// </summary>
        static ASModelHelper()
        {
            Helper = new Helper();
        }
    }
}
