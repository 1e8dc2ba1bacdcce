/*
 * Stores a device's PalMethod entries, where adding a method whose Name matches an existing one
 * puts it in that entry's list position instead of appending it.
 */
using System;
using System.Linq;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.Pal
{
    public class PalMethodStorage : ASMethodStorage<PalMethod>
    {
        public PalMethodStorage(string deviceId, IPeripheralStorage storage,
            Action<PalMethod> methodInit) : base(deviceId, storage, methodInit)
        {
        }

        public void AddWithReplacing(PalMethod method)
        {
            var exist = Methods.Where(x => x.Name == method.Name).FirstOrDefault();
            if (exist != null)
            {
                // Inserting at the old index before removing the old entry gives the new method
                // the old one's position; only the first name match is replaced.
                Methods.Insert(Methods.IndexOf(exist), method);
                Methods.Remove(exist);
            }
            else
            {
                Add(method);
            }
        }
    }
}
