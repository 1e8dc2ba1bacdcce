using System;
using System.Collections.Generic;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Описывает объект соответствующей задаче – "Жидкость" или "Head-space".
    /// </summary>
    public interface IPalMethod
    {
        /// <summary>
        /// Название-"идентификатор" скрипта, например Welnovel_SPME_Script.
        /// </summary>
        string ScriptName { get; set; }

        /// <summary>
        /// Название метода, например, "Headspace injection", "SPME injection", "Liquid injection".
        /// </summary>
        string MethodName { get; set; }
        /// <summary>
        /// Отображаемое описание метода.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Объем вводимого образца.
        /// </summary>
        double SampleVolume { get; set; }

        /// <summary>
        /// Получить текст скрипта в массив байт (при экспорте).
        /// </summary>
        /// <returns></returns>
        byte[] GetScriptBytes();

        /// <summary>
        /// Получить список параметров метода.
        /// </summary>
        /// <param name="moduleReferenceByName"> Метод, позволяющий получить Uri по его variable. (+- имени). </param>
        /// <returns> Коллекция параметров. </returns>
        IEnumerable<PalMethodParameter> GetParametersList(Converter<string, string> moduleReferenceByName);
    }
}
