using System;
using System.IO;
using System.Threading;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.TaskManager.Helpers
{
    /// <summary>
    /// Loads a package, retrying while the file fails to load or is still marked InRecord.
    /// </summary>
    static class PackageLoader
    {
        private const int AttemptsCount = 10;
        public static ChromatogramPackage Load(string fileName)
        {
            ChromatogramPackage source = null;
            //Пакет может быть помечен флагом InRecord, хотя новые данные в него ещё не записаны,
            //поэтому проверяем до десяти раз с паузой в секунду
            for (int i = 0; i < AttemptsCount; i++)
            {
                try
                {
                    // A missing or empty file name gives an empty package without retrying.
                    source = string.IsNullOrEmpty(fileName) || !File.Exists(fileName) ? new ChromatogramPackage() : ChromatogramPackageSerializer.Deserialize(fileName, ChromatogramPackageDepth.MainChromatogram);

                    //на время работы Recorder'a пакеты хромотограмм могут быть неполными, это нормально.
                    if (source.Chromatogram.Extras.GetExtraValue("InRecord", false))
                    {
                        EventsLogger.Debug("PackageLoader", " Не удачная попытка загрузки пакета {0}. У хромаограммы выставлен флаг InRecord", fileName);
                        Thread.Sleep(1000);
                        continue;
                    }
                }
                catch (Exception)
                {
                    EventsLogger.Debug("PackageLoader", " Не удачная попытка загрузки пакета {0}", fileName);
                    Thread.Sleep(1000);
                    continue;
                }

                break;
            }

            // After ten failed attempts, up to about ten seconds, the last loaded package,
            // possibly still in record, is returned, or an empty one if nothing loaded.
            source = source ?? new ChromatogramPackage();
            return source;
        }
    }
}
