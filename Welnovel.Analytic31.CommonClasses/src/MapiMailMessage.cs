using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Welnovel.Analytic31.CommonClasses
{
	/// <summary>
	/// A mail message shown in the default mail program through Simple MAPI (mapi32.dll).
	/// </summary>
	public class MapiMailMessage
	{
		public enum RecipientType
		{
			/// <summary>
			/// The values are the Simple MAPI recipient classes (MAPI_TO, MAPI_CC, MAPI_BCC).
			/// </summary>
			To = 1,
			CC = 2,
			BCC = 3
		}

		private readonly string _subject;
		private readonly string _body;
		private readonly RecipientCollection _recipients = new RecipientCollection();
		private readonly List<string> _files = new List<string>();

		public MapiMailMessage(string subject, string body)
		{
			_subject = subject;
			_body = body;
		}

		public RecipientCollection Recipients
		{
			get { return _recipients; }
		}

		public List<string> Files
		{
			get { return _files; }
		}

		/// <summary>
		/// Shows the message in the mail program's dialog; true when MAPI took it.
		/// </summary>
		public bool ShowDialog()
		{
			var message = new MAPIHelperInterop.MapiMessage
			{
				Subject = _subject,
				NoteText = _body
			};
			// message.Recipients points into this native block, which is freed when the using
			// ends, so MAPISendMail must run inside it.
			using (var recipients = _recipients.GetInteropRepresentation())
			{
				message.Recipients = recipients.Handle;
				message.RecipientCount = _recipients.Count;
				var fileSize = Marshal.SizeOf(typeof(MAPIHelperInterop.MapiFileDesc));
				IntPtr files = IntPtr.Zero;
				if (_files.Count > 0)
				{
					// All file descriptors sit back to back in one unmanaged block. For example, 3
					// files take 3 * fileSize bytes, and the third starts at 2 * fileSize.
					files = Marshal.AllocHGlobal(_files.Count * fileSize);
					IntPtr ptr = files;
					foreach (var file in _files)
					{
						// A Position of -1 tells MAPI not to place the attachment inside the note
						// text.
						var desc = new MAPIHelperInterop.MapiFileDesc { Position = -1, Path = file, Name = Path.GetFileName(file) };
						// fDeleteOld is false because the block was just allocated and holds no
						// earlier structure to free.
						Marshal.StructureToPtr(desc, ptr, false);
						ptr = IntPtr.Add(ptr, fileSize);
					}
				}
				message.Files = files;
				message.FileCount = _files.Count;
				try
				{
					var error = MAPIHelperInterop.MAPISendMail(IntPtr.Zero, IntPtr.Zero, message,
						MAPIHelperInterop.MAPI_DIALOG | MAPIHelperInterop.MAPI_LOGON_UI, 0);
					return error == MAPIHelperInterop.SUCCESS_SUCCESS;
				}
				finally
				{
					if (files != IntPtr.Zero)
					{
						IntPtr ptr = files;
						for (int i = 0; i < _files.Count; i++)
						{
							// StructureToPtr made native copies of Path and Name. DestroyStructure
							// frees them before the block itself is freed.
							Marshal.DestroyStructure(ptr, typeof(MAPIHelperInterop.MapiFileDesc));
							ptr = IntPtr.Add(ptr, fileSize);
						}
						Marshal.FreeHGlobal(files);
					}
				}
			}
		}

		internal static class MAPIHelperInterop
		{
			public const int SUCCESS_SUCCESS = 0;
			public const int MAPI_LOGON_UI = 0x00000001;
			public const int MAPI_DIALOG = 0x00000008;

			/// <summary>
			/// Field order, types and ANSI strings must match the native MapiMessage layout,
			/// because the marshaller copies the fields in declaration order.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
			public class MapiMessage
			{
				public int Reserved;
				public string Subject;
				public string NoteText;
				public string MessageType;
				public string DateReceived;
				public string ConversationID;
				public int Flags;
				public IntPtr Originator;
				public int RecipientCount;
				public IntPtr Recipients;
				public int FileCount;
				public IntPtr Files;
			}

			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
			public class MapiRecipDesc
			{
				public int Reserved;
				public int RecipientClass;
				public string Name;
				public string Address;
				public int eIDSize;
				public IntPtr EntryID;
			}

			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
			public class MapiFileDesc
			{
				public int Reserved;
				public int Flags;
				public int Position;
				public string Path;
				public string Name;
				public IntPtr Type;
			}

			[DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
			public static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flg, int rsv);
		}
	}
}
