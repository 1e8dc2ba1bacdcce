/*
 * Static layer between Moxa and the NECI native calls. It converts raw int results to MoxaError
 * and copies structs into and out of unmanaged buffers, which it frees in finally blocks. It also
 * turns native search callbacks into DsInfo values or Moxa objects. Every method except the two
 * searches takes a handle obtained from Attach.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace Welnovel.MoxaManagement
{
    internal static class MoxaProcessor
    {
        /// <summary>
        /// Used both as the search option timeout and as the millisecond wait of Search(IPAddress).
        /// </summary>
        private const int SearchTimeOut = 100;

        private const int SearchCount = 1;

        private const uint Multicast = 0xffffffff;

        /// <summary>
        /// Reports each found device to callBack and returns the library's result code.
        /// </summary>
        public static MoxaError Search(Action<DsInfo> callBack)
        {
            Neci.dsc_SetSearchOpt(SearchTimeOut, SearchCount);
            return
                (MoxaError)
                Neci.dsc_EnumSearch(Multicast,
                                    info =>
                                        {
                                            try
                                            {
                                                // A null pointer returns false to the library and a
                                                // device returns true. Exceptions from marshalling
                                                // or callBack are swallowed, so they do not
                                                // propagate into the native caller and that device
                                                // is skipped.
                                                if (info == IntPtr.Zero)
                                                    return false;
                                                var dsInf = (DsInfo)Marshal.PtrToStructure(info, typeof(DsInfo));
                                                callBack(dsInf);
                                            }
                                            catch { }
                                            return true;
                                        });
        }

        /// <summary>
        /// Looks up one device by address and returns a new, attached Moxa for it, or null if none
        /// was reported.
        /// </summary>
        public static Moxa Search(IPAddress ip)
        {
            var finded = new ManualResetEvent(false);
            Moxa result = null;
            // The address bytes are packed into a uint in machine byte order, the same conversion
            // SetIpAddress uses.
            Neci.dsc_EnumSearch(BitConverter.ToUInt32(ip.GetAddressBytes(), 0), waitmo =>
                {
                    try
                    {
                        if (waitmo == IntPtr.Zero)
                            return false;
                        var dsInf = (DsInfo)Marshal.PtrToStructure(waitmo, typeof(DsInfo));
                        result = new Moxa(dsInf);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Set even when marshalling fails, so the wait below ends as soon as a
                        // callback finishes.
                        finded.Set();
                    }
                    return true;
                });
            // Waits at most SearchTimeOut ms, ignores whether the wait timed out, and returns
            // whatever result holds at that point.
            finded.WaitOne(SearchTimeOut);
            return result;
        }

        /// <summary>
        /// Copies info into a temporary unmanaged buffer of its marshalled size because the native
        /// call takes a pointer; the buffer is freed right after, so the pointer is valid only
        /// during the call.
        /// </summary>
        public static MoxaError Attach(DsInfo info, out int handle)
        {
            var infPtr = Marshal.AllocHGlobal(Marshal.SizeOf(info));
            try
            {
                var han = 0;
                Marshal.StructureToPtr(info, infPtr, true);
                var error = Neci.dsc_Attach(infPtr, ref han);
                handle = han;
                return (MoxaError)error;
            }
            finally
            {
                Marshal.FreeHGlobal(infPtr);
            }
        }

        public static MoxaError Detach(int handle)
        {
            return (MoxaError)Neci.dsc_Detach(handle);
        }

        public static MoxaError GetIpAddress(int handle, out IPAddress address)
        {
            uint val = 0;
            // Reads interface 0, the same one SetIpAddress writes.
            var error = Neci.dsc_GetIP(handle, 0, ref val);
            address = new IPAddress(val);
            return (MoxaError)error;
        }

        public static MoxaError SetIpAddress(int handle, IPAddress address)
        {
            // Inverse of new IPAddress(val) in GetIpAddress on the same machine.
            var val = BitConverter.ToUInt32(address.GetAddressBytes(), 0);
            return (MoxaError)Neci.dsc_SetIP(handle, 0, val);
        }

        /// <summary>
        /// Asks for at most one interface (maxif 1) into a buffer sized for one IfConfigInfo. The
        /// struct is read back even when the result code is a failure.
        /// </summary>
        public static MoxaError GetConfigInfo(int handle, out IfConfigInfo configInfo)
        {
            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf(new IfConfigInfo()));
            try
            {
                var count = 0;
                var result = Neci.dsc_GetIfConfig(handle, 1, ref count, ptr);
                configInfo = (IfConfigInfo)Marshal.PtrToStructure(ptr, typeof(IfConfigInfo));
                return (MoxaError)result;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        public static MoxaError Login(int handle, string password)
        {
            return (MoxaError)Neci.dsc_Login(handle, password);
        }

        public static MoxaError LogOut(int handle)
        {
            return (MoxaError)Neci.dsc_Logout(handle);
        }

        public static MoxaError SaveAndRestart(int handle)
        {
            return (MoxaError)Neci.dsc_SaveAndRestart(handle);
        }

        public static MoxaError GetOperationMode(int handle, int port, out OperationMode operationMode)
        {
            var op = 0;
            var resultCode = Neci.dsc_GetOpMode(handle, port, out op);
            operationMode = (OperationMode)op;
            return (MoxaError)resultCode;
        }

        public static MoxaError GetOperationPort(int handle, int port, out Tcpsvrinfo info)
        {
            return (MoxaError)Neci.dsc_GetTCPServerMode(handle, port, out info);
        }

        public static MoxaError SetOperationMode(int handle, int port, OperationMode operationMode)
        {
            return (MoxaError)Neci.dsc_SetOPMode(handle, port, (int)operationMode);
        }

        /// <summary>
        /// Passes a retry count of 1 alongside the timeout.
        /// </summary>
        public static void SetTimeOut(int handle, int timeOut)
        {
            Neci.dsc_LibSetTimeout(handle, timeOut, 1);
        }

        /// <summary>
        /// Reads an ANSI name from a 40-byte buffer; a result other than DscOk gives an empty
        /// string.
        /// </summary>
        public static string GetName(int handle)
        {
            var ptr = Marshal.AllocHGlobal(40);
            try
            {
                var rc = Neci.dsc_GetName(handle, ptr);
                return rc == (int)MoxaError.DscOk ? Marshal.PtrToStringAnsi(ptr) : string.Empty;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
    }
}
