using System;
using System.Threading;

namespace Welnovel.Chromatogram.Manager
{
    /// <summary>Именованные мьютексы, общие для всех процессов программы</summary>
    public class MutexGenerator
    {
        private static readonly Lazy<MutexGenerator> LazyInstance = new Lazy<MutexGenerator>();

        public static MutexGenerator Instance { get { return LazyInstance.Value; } }

        /// <summary>Создаёт или открывает именованный мьютекс вне олицетворения пользователя</summary>
        public Mutex Generate(bool initiallyOwned, string name)
        {
            using (SecureUser.DeImpersonate())
                return new Mutex(initiallyOwned, name);
        }
    }
}
