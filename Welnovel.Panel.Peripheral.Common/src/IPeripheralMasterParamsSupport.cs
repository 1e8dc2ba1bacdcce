/*
 * Adds typed parameters built by a caller-supplied factory, keyed by device id, number and
 * parameter id, and removes them.
 */
using Welnovel.Panel.Common;
using System;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Хранилище дополнительных параметров
    /// </summary>
    public interface IPeripheralMasterParamsSupport
    {
        T AddParam<T>(string deviceId, int number, string paramId, Func<string, int, string, ParamInfo, T> factory) where T : Param;

        void RemoveParam(Param param);
    }
}
