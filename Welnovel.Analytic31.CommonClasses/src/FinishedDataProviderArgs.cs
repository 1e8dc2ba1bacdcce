using System;
using System.Collections.Generic;
using System.IO;
using Welnovel.A4MSD.SearchResult;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Result of a load operation, with whichever kinds of data were loaded.
    /// </summary>
    public class FinishedDataProviderArgs : EventArgs
    {
        /// <summary>
        /// В случае загрузки хроматограммы или трехмерного пда, удачно загруженный пакет
        /// </summary>
        public ChromatogramPackage ChromatogramPackage { get; set; }

        /// <summary>
        /// Удачно загруженные данные о масс-спектрах
        /// </summary>
        public object MSDData { get; set; }

        /// <summary>
        /// Удачно загруженные данные о полимерах
        /// </summary>
        public Stream PolymerData { get; set; }

        /// <summary>
        /// Удачно загруженные данные о 3х мерных пда
        /// </summary>
        public List<FixChannel3D> Channels3D { get; set; }

        /// <summary>
        /// Загруженные данные масс-спектриста
        /// </summary>
        public MSDSearchResult MSDSearchResult { get; set; }

        /// <summary>
        /// Параметры загрузки
        /// </summary>
        public DataProviderArgs Args { get; set; }

        /// <summary>
        /// Имя открытого файла
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Сокращенное имя файла
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// Исключение, которое произошло во время загрузки
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Успешно?
        /// </summary>
        public bool IsSuccessful => Exception == null;

        /// <summary>
        /// Прервана?
        /// </summary>
        public bool IsAborted { get; set; }

        /// <summary>
        /// Only carried here; its meaning is defined by the caller.
        /// </summary>
        public bool CreateNew { get; set; }
    }
}
