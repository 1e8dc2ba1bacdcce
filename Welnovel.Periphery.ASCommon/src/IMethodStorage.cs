/*
 * A contract for a store of methods held as plain objects, looked up by string id, with an
 * OnRefreshed event of the RefreshedDelegate type.
 */
using System;

using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.ASCommon
{
    public interface IMethodStorage
    {
        void Refresh();
        void Remove(object method);
        object New();
        object Create();
        void Add(object method);
        object GetMethodById(string id);
        event RefreshedDelegate OnRefreshed;
        void CheckAllAndCorrect();
    }

    public delegate void RefreshedDelegate(object sender, EventArgs args);
}
