/*
 * Passes firmware upload requests to a replaceable delegate; until SetUploadDelegate is called,
 * Upload does nothing.
 */
using System;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.Scheduler.Helpers
{
    public static class InstrumentPeripheralFirmwareService
    {
        private static Action<Param, byte[]> _uploadDelegate = (param, bytes) => { };
        
        public static void Upload(Param param, byte[] firmware)
        {
            _uploadDelegate.Invoke(param, firmware);
        }

        /// <summary>
        /// Replaces the handler for all later uploads; a null delegate makes Upload throw.
        /// </summary>
        public static void SetUploadDelegate(Action<Param, byte[]> @delegate)
        {
            _uploadDelegate = @delegate;
        }
    }
}
