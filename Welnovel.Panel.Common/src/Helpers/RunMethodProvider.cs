/*
 * Static relay: RunMethod passes a channel number synchronously to every OnRunMethod subscriber,
 * logging debug markers before and after. With no subscribers it only logs.
 */
using System;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Common.Helpers
{
    public static class RunMethodProvider
    {
        public static event Action<int> OnRunMethod;

        public static void RunMethod(int channel)
        {
            EventsLogger.Debug("RunMethodProvider", "RunMethodProvider RunMethod+");
            var rm = OnRunMethod;
            if (rm != null)
                rm(channel);
            EventsLogger.Debug("RunMethodProvider", "RunMethodProvider RunMethod-");
        }
    }
}
