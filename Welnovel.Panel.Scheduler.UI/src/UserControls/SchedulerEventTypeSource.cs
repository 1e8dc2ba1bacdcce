/*
 * Builds a list that pairs each SchedulerEventType value with the display string from the enum's
 * TypeDescriptor converter, in the order Enum.GetValues yields them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Scheduler.Model;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    public static class SchedulerEventTypeSource
    {
        #region StaticProperties

        /// <summary>
        /// A new list is built on every read, so a caller can change the result without affecting
        /// later reads.
        /// </summary>
        public static List<KeyValuePair<SchedulerEventType, string>> Events
        {
            get
            {
                var target = new List<KeyValuePair<SchedulerEventType, string>>();
                var types = Enum.GetValues(typeof(SchedulerEventType)).OfType<SchedulerEventType>().ToArray();
                foreach (var type in types)
                {
                    target.Add(new KeyValuePair<SchedulerEventType, string>(type, TypeDescriptor.GetConverter(
                        typeof(SchedulerEventType)).ConvertToString(type)));
                }
                return target;
            }
        }

        #endregion
    }
}
