using System;
using System.IO;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Keeps the full-spectrum file name and whether that file exists at construction time.
    /// </summary>
    public class MSDInfo
    {
        /// <summary>
        /// Конструктор формирования информации о файле полных спектров
        /// </summary>
        /// <param name="msdFileName"></param>
        public MSDInfo(string msdFileName)
        {
            MSDFileName = msdFileName;
            // File.Exists is checked only once here, so a file deleted or created later does not
            // change HaveMsdData.
            try
            {
                HaveMsdData = !string.IsNullOrEmpty(msdFileName) && File.Exists(MSDFileName);
            }
            catch (Exception)
            {
                // Any exception while checking the path counts as no full-spectrum data rather
                // than failing construction.
                HaveMsdData = false;
            }
        }

        /// <summary>
        /// Имеются ли данные полных спектров
        /// </summary>
        public bool HaveMsdData { get; private set; }

        /// <summary>
        /// Файл, где хранятся данные полных спектров
        /// </summary>
        public string MSDFileName { get; private set; }
    }
}
