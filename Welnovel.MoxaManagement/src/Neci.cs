/*
 * P/Invoke declarations for NECI.dll, plus the structs and callback type it exchanges with
 * MoxaProcessor. Most imports return a raw int status that MoxaProcessor casts to MoxaError.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;

namespace Welnovel.MoxaManagement
{
    /// <summary>
    /// Pack = 1 removes padding, so the struct marshals to 4+2+2+4+4+4+6 = 26 bytes, which Attach
    /// allocates through Marshal.SizeOf.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DsInfo
    {
        public uint Apid;
        public ushort Hwid;
        public ushort Flag;
        public uint RealIpAddr;
        public uint PseudoIpAddr;
        public uint HostIpAddr;
        /// <summary>
        /// Marshalled inline as exactly 6 bytes; Moxa turns it into the hex MacAddress.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public Byte [] Mac;
    }

    /// <summary>
    /// Imports without an explicit CallingConvention use the DllImport default, Winapi.
    /// </summary>
    public static class Neci
    {
        [DllImport("NECI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 dsc_Attach(IntPtr info, ref Int32 dshandle);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_EnumSearch(UInt32 server, SearchCallBack callback);

        [DllImport("NECI.dll")]
        public static extern void dsc_SetSearchOpt(Int32 timeout, Int32 retrycnt);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_Detach(Int32 dshandle);

        [DllImport("NECI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern Int32 dsc_Login(Int32 dshandle, string password);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_Logout(Int32 dshandle);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_GetIP(Int32 dshandle, Int32 ifid, ref uint ip);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_SetIP(Int32 dshandle, Int32 ifid, uint newip);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_GetIfConfig(Int32 dshandle, Int32 maxif, ref Int32 retcnt, IntPtr info);

        /// <summary>
        /// MoxaProcessor.GetName uses the IntPtr overload below, reading the name from a buffer it
        /// allocates.
        /// </summary>
        [DllImport("NECI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern Int32 dsc_GetName(Int32 dshandle, string name);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_SaveAndRestart(Int32 dshandle);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_GetOpMode(Int32 dshandle, Int32 port, out Int32 mode);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_SetOPMode(Int32 dshandle, Int32 port, Int32 mode);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_LibSetTimeout(Int32 dshandle, Int32 timeout, Int32 retrycnt);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_GetDIOPort(Int32 dshandle, out Int32 port);

        [DllImport("NECI.dll")]
        public static extern Int32 dsc_GetTCPServerMode(Int32 dshandle, Int32 port, out Tcpsvrinfo info);

        [DllImport("NECI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 dsc_GetName(Int32 dshandle, IntPtr name);
    };

    /// <summary>
    /// Packed to 2+2+4+4+4 = 16 bytes, the buffer size GetConfigInfo allocates for one interface.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IfConfigInfo
    {
        private UInt16 IfId;
        private UInt16 Flag;
        private UInt32 IpAddr;
        private UInt32 NetMask;
        private UInt32 Gateway;
    }

    /// <summary>
    /// Cast from DsInfo.Hwid in Moxa.Init.
    /// </summary>
    public enum MoxaType
    {
        Ne4000T = 0x4000,
        Ne4110S = 0x4119,
        Ne4120S = 0x4129,
        Ne4100T = 0x4109,
        Ne4110A = 0x4118,
        Ne4120A = 0x4128,
        Ne4110Sp = 0xC119,
        Ne4120Sp = 0xC129,
        Ne4100Tp = 0xC109,
        Ne4110Ap = 0xC118,
        Ne4120Ap = 0xC128,
        Np4511P = 0x4511,
        Np5210P = 0x4512,
        Np5230P = 0x4513,
        Np5410P = 0x4514,
        Np5430P = 0x4515,
        We2100TUs = 0x2100,
        We2100TEu = 0x2101,
        We2100TJp = 0x2102,
    }

    /// <summary>
    /// Sequential without Pack; the 2+2+4 byte fields need no padding, giving 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Tcpsvrinfo
    {
        public ushort cmd_port;
        /// <summary>
        /// Moxa.GetOperationPort returns this value, or 4001 when it is 0.
        /// </summary>
        public ushort listen_port;
        public uint max_connection;
    };

    /// <summary>
    /// Native search callback that receives a pointer to a DsInfo, or null, and returns the bool
    /// that MoxaProcessor's lambdas compute.
    /// </summary>
    public delegate bool SearchCallBack(IntPtr info);
}
