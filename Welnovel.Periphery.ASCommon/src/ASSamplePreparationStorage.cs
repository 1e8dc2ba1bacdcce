/*
 * Stores sample-preparation methods for one device under the key formed by the device id plus
 * "-SamplePreparation", with localized names for new and default entries. CheckEmpty makes sure an
 * entry with Id "default" exists: if none is found, a new one is created, put first in the list,
 * saved and subscribed. The default name is then applied to that entry on every check.
 */
using System;
using System.Linq;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASCommon
{
    public class ASSamplePreparationStorage<T> : ASMethodStorage<T>
        where T : BasePeripheryMethod, new()
    {
        public ASSamplePreparationStorage(string deviceId, IPeripheralStorage storage, Action<T> methodInit)
            : base(deviceId + "-SamplePreparation", storage, methodInit)
        {
        }

        public ASSamplePreparationStorage(string deviceId, String ext, Action<T> methodInit)
            : base(deviceId + "-SamplePreparation", ext, methodInit)
        {
        }

        protected override string GetDefaultMethodName()
        {
            return Properties.Resources.ASSamplePreparationStorage_GetNewMethodName__нет_;
        }

        protected override string GetNewMethodName()
        {
            return Properties.Resources.ASSamplePreparationStorage_GetNewMethodName_Новая_подготовка; //Новая_подготовка
        }

        protected override void CheckEmpty()
        {
            var first = Methods.FirstOrDefault(a => a.Id == @"default");
            if (first == null)
            {
                first = NewMethod(true);
                Methods.Insert(0, first);
                Save(first);
                Subscribe(first);
            }
            // Runs for both a found and a newly created entry, so the localized default name
            // overwrites any stored name.
            first.Name = GetDefaultMethodName(); //Нет
        }
    }
}
