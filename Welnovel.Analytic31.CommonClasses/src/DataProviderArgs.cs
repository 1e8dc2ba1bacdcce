/*
 * Event arguments for data-provider requests. The base class keeps the object that raised the
 * request, and DataProviderArgsEx adds LoadOptions, an optional callback and a NoMutexGenerator
 * flag.
 */
using System;

namespace Welnovel.Analytic31.CommonClasses
{
    public class DataProviderArgs : EventArgs
    {
        public DataProviderArgs(object originalSource)
        {
            OriginalSource = originalSource;
        }

        public object OriginalSource { get; private set; }
    }

    public class DataProviderArgsEx : DataProviderArgs
    {
        public LoadOptions LoadOptions { get; private set; }

        public DataProviderArgsEx(object originalSource, LoadOptions loadOptions) : base(originalSource)
        {
            this.LoadOptions = loadOptions;
        }


        public Action<object> Action { get; private set; }

        /// <summary>
        /// Chains through the two-argument constructor, so OriginalSource and LoadOptions are
        /// always set; Action stays null unless this overload is used.
        /// </summary>
        public DataProviderArgsEx(object originalSource, LoadOptions loadOptions, Action<object> action) : this(originalSource, loadOptions)
        {
            Action = action;
        }

        public bool NoMutexGenerator { get; set; }
    }
}
