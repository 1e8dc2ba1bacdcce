/*
 * Finds parameters by id through a lookup delegate supplied once by Init. Find returns null until
 * Init is called, or after Init(null).
 */
using System;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.ModBus.Helper
{
    public static class ModBusParamFinder
    {
        private static Func<string, Param> _find;

        public static void Init(Func<string, Param> find)
        {
            _find = find;
        }

        public static Param Find(string paramId)
        {
            if (_find != null)
                return _find(paramId);

            return null;
        }
    }
}
