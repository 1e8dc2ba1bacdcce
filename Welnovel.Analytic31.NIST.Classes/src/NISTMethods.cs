/*
 * Declares the ri.dll entry points and structures used to look up stored records and compute an
 * estimate for a compound. It also declares the search-setting enums, the drawing-data structure
 * passed to native code, and the native error codes. Get_RI_Info drives the whole exchange. It
 * builds a lookup key and marshals the TagSTDATA into unmanaged memory for RI_Estm. It then hands
 * RI_GetRecords a Ridata block and copies the returned record array back into managed RIRec
 * values, freeing the buffers it allocated.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model.Helpers;
using System.Runtime.InteropServices;

namespace Welnovel.Analytic31.NIST.Classes
{
	static class RI
	{
		#region DLL imports
		[DllImport("ri.dll")]
		public static extern int RI_OpenDB(string dir, int openAll);

		[DllImport("ri.dll")]
		public static extern int RI_CloseDB();

		[DllImport("ri.dll")]
		public static extern int RI_GetRecords(string key, int keyType, IntPtr st);

		[DllImport("ri.dll")]
		public static extern int RI_FreeRecords(IntPtr st);

		[DllImport("ri.dll")]
		public static extern int RI_Estm(IntPtr stPtr, IntPtr estStruct);

		[DllImport("ri.dll")]
		public static extern int RI_EstmMol(string molfile, IntPtr estStruct);
		#endregion

		#region Specific structures and constants
		/// <summary>
		/// Size 84 equals 21 four-byte string pointers, one per field, so records are read at a
		/// fixed 84-byte stride.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 84)]
		public struct RIRec
		{
			// 0
			[MarshalAs(UnmanagedType.LPStr)]
			public string ID;
			// 1
			[MarshalAs(UnmanagedType.LPStr)]
			public string Name;
			// 2
			[MarshalAs(UnmanagedType.LPStr)]
			public string Formula;
			// 3
			[MarshalAs(UnmanagedType.LPStr)]
			public string Value;
			// 4
			[MarshalAs(UnmanagedType.LPStr)]
			public string ColumnType;
			// 5
			[MarshalAs(UnmanagedType.LPStr)]
			public string ColumnClass;
			// 6
			[MarshalAs(UnmanagedType.LPStr)]
			public string ActivePhase;
			// 7
			[MarshalAs(UnmanagedType.LPStr)]
			public string ColumnLength;
			// 8
			[MarshalAs(UnmanagedType.LPStr)]
			public string CarrierGas;
			// 9
			[MarshalAs(UnmanagedType.LPStr)]
			public string Substrate;
			// 10
			[MarshalAs(UnmanagedType.LPStr)]
			public string ColumnDiameter;
			// 11
			[MarshalAs(UnmanagedType.LPStr)]
			public string PhaseThickness;
			// 12
			[MarshalAs(UnmanagedType.LPStr)]
			public string DataType;
			// 13
			[MarshalAs(UnmanagedType.LPStr)]
			public string ProgramType;
			// 14
			[MarshalAs(UnmanagedType.LPStr)]
			public string StartTemp;
			// 15
			[MarshalAs(UnmanagedType.LPStr)]
			public string EndTemp;
			// 16
			[MarshalAs(UnmanagedType.LPStr)]
			public string HeatRate;
			// 17
			[MarshalAs(UnmanagedType.LPStr)]
			public string InitialHold;
			// 18
			[MarshalAs(UnmanagedType.LPStr)]
			public string FinalHold;
			// 19
			[MarshalAs(UnmanagedType.LPStr)]
			public string Description;
			// 20
			[MarshalAs(UnmanagedType.LPStr)]
			public string Source;
		}

		/// <summary>
		/// Size 20 is two eight-byte doubles plus one four-byte string pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 20)]
		public struct RI_est_data
		{
			public double val;
			public double class_err;
			[MarshalAs(UnmanagedType.LPStr)]
			public string class_name;
		}

		/// <summary>
		/// Size 8 is the four-byte record count followed by a four-byte pointer to the first RIRec.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 8)]
		public struct Ridata
		{
			public int nRec;
			public IntPtr data;
		}
		#endregion

		/// <summary>
		/// Returns true when either the estimate or the record lookup succeeded. outRecs stays null
		/// when the lookup fails, and estData.val stays -1 when the estimate fails.
		/// </summary>
		public static bool Get_RI_Info(TagSTDATA tagStdata, int casNo, int nistNo,
									   out RIRec[] outRecs, ref RI_est_data estData)
		{
			outRecs = null;

			//normal estimate input type
			const int RI_EST_DATA = 0;

			string key;
			// A positive casNo wins, so 50000 gives "C50000". Otherwise nistNo values below
			// 2000000 become "U" plus the number, and larger ones are rebased, so 2000123 gives
			// "R123". Invariant culture keeps the digits free of locale separators.
			if (casNo > 0)
				key = "C" + casNo.ToString(System.Globalization.CultureInfo.InvariantCulture);
			else
				if (nistNo < 2000000)
					key = "U" + nistNo.ToString(System.Globalization.CultureInfo.InvariantCulture);
				else
					key = "R" + (nistNo - 2000000).ToString(System.Globalization.CultureInfo.InvariantCulture);

			Ridata ridata = new Ridata();
			try
			{
				// getting record data
				estData = new RI_est_data {val = -1};

				IntPtr ii = Marshal.AllocCoTaskMem(Marshal.SizeOf(estData));
				Marshal.StructureToPtr(estData, ii, false);

				IntPtr mark = Marshal.AllocCoTaskMem(Marshal.SizeOf(tagStdata));
				// The TagSTDATA arrays are marshalled inline, so each array must hold at least its
				// declared element count; ConvertToTagStdata allocates them at exactly that size.
				Marshal.StructureToPtr(tagStdata, mark, false);
				int res1 = RI_Estm(mark, ii);

				if (res1 == 0)
					estData = (RI_est_data)Marshal.PtrToStructure(ii, typeof(RI_est_data));

				Marshal.FreeCoTaskMem(mark);
				Marshal.FreeCoTaskMem(ii);

				// space for Ridata.data
				RIRec RR = new RIRec();
				IntPtr rrp = Marshal.AllocCoTaskMem(Marshal.SizeOf(RR));
				Marshal.StructureToPtr(RR, rrp, false);

				ridata.data = rrp;
				IntPtr rdp = Marshal.AllocCoTaskMem(Marshal.SizeOf(ridata));
				Marshal.StructureToPtr(ridata, rdp, false);

				int res2 = RI_GetRecords(key, RI_EST_DATA, rdp);

				if (res2 == 0)
				{
					// record data
					ridata = (Ridata)Marshal.PtrToStructure(rdp, typeof(Ridata));
					RR = (RIRec)Marshal.PtrToStructure(ridata.data, typeof(RIRec));

					// assigning
					outRecs = new RIRec[ridata.nRec];
					int size = Marshal.SizeOf(RR);
					// Record i lies at data + size*i; with the 84-byte size, record 2 starts 168
					// bytes in.
					for (int i = 0; i < outRecs.Length; i++)
						outRecs[i] =
							(RIRec)Marshal.PtrToStructure(ridata.data + size * i, typeof(RIRec));

					// Called only after a successful lookup, and only after every record,
					// including its strings, has been copied out of that memory.
					RI_FreeRecords(rdp);
				}

				// The two local buffers are freed whether or not the lookup succeeded.
				Marshal.FreeCoTaskMem(rrp);
				Marshal.FreeCoTaskMem(rdp);

				return res1 == 0 || res2 == 0;
			}
			catch (Exception e)
			{
				StaticLog.Log(e, false);
				return false;
			}
		}
	}

	/// <summary>
	/// Each value is the character code of a one-letter search mode, e.g. Identity is 'I' (73).
	/// </summary>
	public enum NISTSearchType
	{
		Identity = 'I',
		Quick = 'Q',
		PenalizeRareCompound = 'P',
		Similarity = 'S',
		Hybrid = 'H',
		LossNeutral = 'L'
	}

	/// <summary>
	/// Default, Fast, Off and MolecularMass are 0 to 3; NistLibrarySettings.HavePresearch treats
	/// only Default and Fast as enabled.
	/// </summary>
	public enum NISTPresearchType
	{
		Default = 0,
		Fast,
		Off,
		MolecularMass
	}

	/// <summary>
	/// Bit flags, so library kinds can be combined; the single values are 1, 2 and 4.
	/// </summary>
	[Flags]
	public enum NISTLibraryType
	{
		MAIN_LIB = 1,
		USER_LIB = 2,
		REP_LIB = 4
	}

	public enum ExportResult
	{
		Ok,
		NotFound,
		UnknownError
	}

	/// <summary>
	/// Pack = 1 with fixed-length inline arrays; str holds 254 entries of six chars, flattened row
	/// by row.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TagSTDATA
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
		public int[] xl;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
		public int[] yl;

		public int num_line_points;
		public int num_points;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
		public char[] bond_type;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
		public int[] xc;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
		public int[] yc;

		public int num_circs;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
		public int[] xs;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
		public int[] ys;

		public int num_strs;
		public int radpix;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
		public char[] str_point;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 254 * 6)]
		public char[] str;
	}

	#region Nist Errors

	[SuppressMessage("Microsoft.Naming", "CA1712:DoNotPrefixEnumValuesWithTypeName")]
	public enum NISTError
	{
		None = 0,
		NO_HITS_FOUND = 2,

		#region general + preferences

		OUT_OF_RAM = -1, // nistms90
		NOT_USER_LIB = -2, // read_user 
		CANNOT_INIT_CTREEGV = -3, // nistms90
		CANNOT_INIT_CTREE = -4, // user/read_user.c
		CANNOT_GET_USER_PATH = -5, // user/read_user.c
		TOO_MANY_PEAKS = -6,
		CANNOT_LOAD_NAME = -7, // user/read_user.c
		CANNOT_OPEN_NAMEFILE = -8, // user/read_user.c
		CANNOT_SETUP_PATHS = -9, // nistms90
		CANNOT_OPEN_LIB_FILES = -10, // user/read_user.c
		UNRECOGNIZED_SEARCH_TYPE = -11,
		COULD_NOT_READ_PEAKS = -12,
		LINE_TOO_LONG = -13, // user/read_user.c
		BUFFERS_NOT_ALLOCATED = -14, // nistms90
		SEARCH_REENTRY = -15, // nistms90

		#endregion

		#region specific preferences

		CANNOT_SETUP_DBS = -101, // user/comp_clp.c
		BAD_INPUT_DATA = -102,
		BAD_SEARCH_LIBS = -103, // nistms90
		CANNOT_SET_ACTIVE_LIBS = -104, // nistms90
		MKDIR = -105, // user/appendsp.c
		LIB_ALREADY_EXIST = -106, // user/appendsp.c
		CANNOT_CREATE_LIB = -107, // user/appendsp.c
		READING_SPEC = -108, // user/appendsp.c
		CONSTRAINT_SYNTAX = -109,

		#endregion

		#region ID errors

		OUT_OF_RAM_A = -201, // i_hits.c
		OUT_OF_RAM_B = -202, // i_hits.c
		OUT_OF_RAM_C = -203, // i_pksrch.c
		PEAKS_VALUES_OUT_OF_RANGE = -204, // i_pksrch.c
		SELECTED_DELETE_NO_PEAKS = -205, // i_pksrch.c
		PROBLEM_DELETING_PEAK = -206, // i_pksrch.c
		ASKED_FOR_HITS_WITHOUT_PEAKS = -207, // i_pksrch.c
		TOO_MANY_ALLOWABLE_MISSES = -208, // i_pksrch.c
		PROBLEM_FINDING_HIT_ID_NUMBERS = -209, // i_pksrch.c
		PROBLEM_IN_FIND_ALL = -210, // i_pksrch.c
		CANT_OPEN_PEAKDB_FILE = -211, // ident/i_srtknl.c
		ERROR_IN_SORTING = -212, // ident/i_srtknl.c
		CANT_OPEN_OR_READ_PEAKDB_FILE = -213, // ident/i_getdat.c
		ERROR_IN_SCREEN_SEARCH_COUNTING = -214,
		TOO_MANY_PEAKS_REQUESTED = -215,

		#endregion

		#region AUTO errors

		AUT_OUT_OF_RAM = -301, // aut.c
		CANNOT_FIND_PEAKS = -302, // aut.c
		PROBLEM_GETTING_MATCHES = -303, // aut.c
		WRN_NO_SPECTRA_TO_COMPARE = -304, // nistms90/nistms90.c
		WRN_TOO_MANY_HITS = -305, // nistms90/nistms90.c
		WRN_COULD_NOT_FIND_IDKEY = -306, // nistms90/nistms90.c

		#endregion

		#region NISTMS.dll

		BAD_DBNUM = -400, // set_first_db
		SEARCH_LIBS_STRING = -401, // setup_db_dbases
		NOT_A_USERLIB = -402, // add_db_by_name
		MAINLIB_NOT_INSTALLED = -403, // add_db_by_name
		REPLIB_NOT_INSTALLED = -404, // add_db_by_name
		WRONG_NUM_LIBS = -405, // add_db_for_search
		WRONG_ACTIVE_LIBS = -406, // add_db_for_search
		NOT_INITIALIZED = -407, // add_db_for_search
		CANNOT_REINITIALIZE = -408, // custom_lib_setup
		NO_NAME_PROVIDED = -409, // custom_lib_setup
		CANNOT_ALLOCATE_STRUBUF = -410, // custom_lib_setup
		BAD_MOLFILE_HANDLE = -411,

		#endregion

		#region nam_in_clp
		NAM_OUT_OF_RAM = -501, // nam_in_clp.c
		#endregion

		#region nistms_clp

		CANNOT_OPEN_INPUT_FILE = -600,
		PARSING_INPUT_FILE = -601, // SEARCH_CLP
		COULD_NOT_FIND_NUM_PEAKS = -602, // SEARCH_CLP
		CANNOT_FIND_ASCII_SPECTRUM = -603,
		CANNOT_ALLOC_ABUND = -604,
		MAX_SPEC_LOCS_TOO_SMALL = -605,
		WRN_SEARCH_ABORTED = -606,
		#endregion

		UNKNOWN = 1234567890
	}

	#endregion
}
