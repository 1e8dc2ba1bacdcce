/*
 * Lists the shares of a server through the Windows NetShareEnum call at information level 1. The
 * API allocates one buffer that holds all entries. The entries are copied into managed ShareInfo1
 * values, and then the buffer is released with NetApiBufferFree. A failure is returned as one
 * entry whose name carries the error code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Welnovel.Converter.CommonTypes.Visual
{
	public class GetNetShares
	{

		const uint MAX_PREFERRED_LENGTH = 0xFFFFFFFF;
		const int NERR_Success = 0;
		private enum NetError : uint
		{
			NERR_Success = 0,
			NERR_BASE = 2100,
			NERR_UnknownDevDir = (NERR_BASE + 16),
			NERR_DuplicateShare = (NERR_BASE + 18),
			NERR_BufTooSmall = (NERR_BASE + 23),
		}
		private enum SHARE_TYPE : uint
		{
			STYPE_DISKTREE = 0,
			STYPE_PRINTQ = 1,
			STYPE_DEVICE = 2,
			STYPE_IPC = 3,
			STYPE_SPECIAL = 0x80000000,
		}

		/// <summary>
		/// Field order and Unicode marshaling must match the native SHARE_INFO_1 layout read from
		/// the API buffer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct ShareInfo1
		{
			public string shi1_netname;
			public uint shi1_type;
			public string shi1_remark;

			public ShareInfo1(string sharename, uint sharetype, string remark)
			{
				this.shi1_netname = sharename;
				this.shi1_type = sharetype;
				this.shi1_remark = remark;
			}

			public override string ToString()
			{
				return shi1_netname;
			}
		}

		[DllImport("Netapi32.dll", SetLastError = true)]
		static extern int NetApiBufferFree(IntPtr Buffer);

		[DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetShareEnum(
			System.Text.StringBuilder serverName,
			int level,
			ref IntPtr bufPtr,
			uint prefmaxlen,
			ref int entriesread,
			ref int totalentries,
			ref int resumeHandle);

		public ShareInfo1[] EnumNetShares(string Server)
		{
			var ShareInfos = new List<ShareInfo1>();
            int entriesread = 0;
            int totalentries = 0;
            int resumeHandle = 0;
            int shi1Size = Marshal.SizeOf(typeof(ShareInfo1));
            IntPtr bufPtr = IntPtr.Zero;
            // MAX_PREFERRED_LENGTH asks for all entries at once, so a single call with resume
            // handle 0 reads the whole list.
            int ret = NetShareEnum(new System.Text.StringBuilder(Server), 1, ref bufPtr, MAX_PREFERRED_LENGTH, ref entriesread, ref totalentries, ref resumeHandle);
            if (ret == NERR_Success)
			{
				IntPtr currentPtr = bufPtr;
				for (int i = 0; i < entriesread; i++)
				{
					ShareInfo1 ShareInfo = (ShareInfo1)Marshal.PtrToStructure(currentPtr, typeof(ShareInfo1));
					ShareInfos.Add(ShareInfo);
					// Entries lie back to back, so the pointer steps by the struct size: 24 bytes
					// in a 64-bit process, or 12 in a 32-bit one.
					currentPtr = new IntPtr(currentPtr.ToInt64() + shi1Size);
				}
				NetApiBufferFree(bufPtr);
				return ShareInfos.ToArray();
			}
			else
			{
				// For error code 5, the single entry is named "ERROR=5" with type 10.
				ShareInfos.Add(new ShareInfo1("ERROR=" + ret.ToString(), 10, string.Empty));
				return ShareInfos.ToArray();
			}

		}
	}
}
