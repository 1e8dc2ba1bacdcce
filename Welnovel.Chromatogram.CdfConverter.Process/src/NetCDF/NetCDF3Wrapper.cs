using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Welnovel.Data.NetCDF
{
    /// <summary>
    /// netCDF external data types (nc_type).
    /// </summary>
    public enum Nc3Type
    {
        /// <summary>
        /// The numbers are the nc_type codes the library expects in xtype arguments, so they must
        /// not change.
        /// </summary>
        NC_BYTE = 1,
        NC_CHAR = 2,
        NC_SHORT = 3,
        NC_INT = 4,
        NC_FLOAT = 5,
        NC_DOUBLE = 6
    }
}

namespace Welnovel.Chromatogram.CdfConverter.Process.NetCDF3
{
    /// <summary>
    /// Calls into the native netCDF C library (netcdf.dll; under Mono the .dll.config beside this
    /// assembly maps it to Debian's libnetcdf). Lengths, indexes and counts are size_t there and
    /// int here; names and texts come back decoded in the ANSI code page.
    /// </summary>
    public class NetCDF3Wrapper
    {
        protected const string Library = "netcdf.dll";
        public const int NC_NOERR = 0;
        /// <summary>
        /// Name buffers below are one byte longer than this so that the longest name still leaves
        /// room for its terminating zero.
        /// </summary>
        private const int NC_MAX_NAME = 256;

        /// <summary>
        /// size_t is pointer-sized, so each int widens through uint into a UIntPtr. Negative values
        /// wrap rather than fail: -1 becomes 4294967295.
        /// </summary>
        protected static UIntPtr[] Sizes(int[] values)
        {
            return values.Select(value => (UIntPtr)(uint)value).ToArray();
        }

        /// <summary>
        /// Names and texts are cut at the first zero byte, or taken whole if there is none. The
        /// bytes are decoded in the ANSI code page, and any earlier content of the target is
        /// dropped.
        /// </summary>
        protected static void SetText(StringBuilder target, byte[] bytes)
        {
            var end = Array.IndexOf(bytes, (byte)0);
            target.Clear();
            target.Append(Encoding.Default.GetString(bytes, 0, end < 0 ? bytes.Length : end));
        }

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_open(string path, int mode, ref int ncid);

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_create(string path, int cmode, ref int ncid);

        [DllImport(Library)]
        public static extern int nc_close(int ncid);

        [DllImport(Library)]
        public static extern int nc_enddef(int ncid);

        /// <summary>
        /// Returns a pointer to a string owned by the library. Declaring it as IntPtr stops the
        /// marshaller from freeing it; read it with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport(Library)]
        public static extern IntPtr nc_inq_libvers();

        /// <summary>
        /// Like nc_inq_libvers, this yields a library-owned static string that must not be freed.
        /// </summary>
        [DllImport(Library)]
        public static extern IntPtr nc_strerror(int ncerr);

        [DllImport(Library)]
        public static extern int nc_inq_ndims(int ncid, ref int ndims);

        [DllImport(Library)]
        public static extern int nc_inq_nvars(int ncid, ref int nvars);

        [DllImport(Library)]
        public static extern int nc_inq_natts(int ncid, ref int natts);

        [DllImport(Library)]
        public static extern int nc_inq_unlimdim(int ncid, ref int unlimdimid);

        [DllImport(Library, EntryPoint = "nc_inq_dim")]
        private static extern int nc_inq_dim_native(int ncid, int dimid, byte[] name, out UIntPtr length);

        public static int nc_inq_dim(int ncid, int dimid, StringBuilder name, ref int length)
        {
            var bytes = new byte[NC_MAX_NAME + 1];
            UIntPtr value;
            var result = nc_inq_dim_native(ncid, dimid, bytes, out value);
            SetText(name, bytes);
            // The unchecked narrowing keeps lengths only up to int.MaxValue; 2147483648 would
            // arrive as -2147483648.
            length = (int)value.ToUInt64();
            return result;
        }

        [DllImport(Library, EntryPoint = "nc_inq_dimlen")]
        private static extern int nc_inq_dimlen_native(int ncid, int dimid, out UIntPtr length);

        public static int nc_inq_dimlen(int ncid, int dimid, ref int length)
        {
            UIntPtr value;
            var result = nc_inq_dimlen_native(ncid, dimid, out value);
            length = (int)value.ToUInt64();
            return result;
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_def_dim")]
        private static extern int nc_def_dim_native(int ncid, string name, UIntPtr length, ref int dimid);

        public static int nc_def_dim(int ncid, string name, int length, ref int dimid)
        {
            // A length of 0 is NC_UNLIMITED in netCDF and defines the record dimension.
            return nc_def_dim_native(ncid, name, (UIntPtr)(uint)length, ref dimid);
        }

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_def_var(int ncid, string name, int xtype, int ndims, int[] dimids, ref int varid);

        [DllImport(Library, EntryPoint = "nc_inq_var")]
        private static extern int nc_inq_var_native(int ncid, int varid, byte[] name, ref int xtype, ref int ndims, int[] dimids, ref int natts);

        public static int nc_inq_var(int ncid, int varid, StringBuilder name, ref int xtype, ref int ndims, int[] dimids, ref int natts)
        {
            var bytes = new byte[NC_MAX_NAME + 1];
            var result = nc_inq_var_native(ncid, varid, bytes, ref xtype, ref ndims, dimids, ref natts);
            SetText(name, bytes);
            return result;
        }

        [DllImport(Library, EntryPoint = "nc_inq_attname")]
        private static extern int nc_inq_attname_native(int ncid, int varid, int attnum, byte[] name);

        public static int nc_inq_attname(int ncid, int varid, int attnum, StringBuilder name)
        {
            var bytes = new byte[NC_MAX_NAME + 1];
            var result = nc_inq_attname_native(ncid, varid, attnum, bytes);
            SetText(name, bytes);
            return result;
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_inq_att")]
        private static extern int nc_inq_att_native(int ncid, int varid, string name, ref int xtype, out UIntPtr length);

        public static int nc_inq_att(int ncid, int varid, string name, ref int xtype, ref int length)
        {
            UIntPtr value;
            var result = nc_inq_att_native(ncid, varid, name, ref xtype, out value);
            length = (int)value.ToUInt64();
            return result;
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_get_att_text")]
        private static extern int nc_get_att_text_native(int ncid, int varid, string name, byte[] value);

        public static int nc_get_att_text(int ncid, int varid, string name, StringBuilder value)
        {
            // The library writes as many bytes as the attribute holds and adds no terminator. The
            // caller must therefore set value.Capacity to at least the length reported by
            // nc_inq_att. The extra zeroed byte, and any unused tail, mark where SetText stops.
            var bytes = new byte[value.Capacity + 1];
            var result = nc_get_att_text_native(ncid, varid, name, bytes);
            SetText(value, bytes);
            return result;
        }

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_get_att_uchar(int ncid, int varid, string name, byte[] value);

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_get_att_short(int ncid, int varid, string name, short[] value);

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_get_att_int(int ncid, int varid, string name, int[] value);

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_get_att_float(int ncid, int varid, string name, float[] value);

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_get_att_double(int ncid, int varid, string name, double[] value);

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_put_att_text")]
        private static extern int nc_put_att_text_native(int ncid, int varid, string name, UIntPtr length, byte[] value);

        public static int nc_put_att_text(int ncid, int varid, string name, int length, string value)
        {
            // The text is first cut to length characters, and the encoded byte count is what gets
            // stored. For length 3 and "abcdef" that is "abc", 3 bytes. A length beyond the string
            // keeps it whole. Under a multi-byte code page the stored count can exceed length.
            var bytes = Encoding.Default.GetBytes(value.Substring(0, Math.Min(length, value.Length)));
            return nc_put_att_text_native(ncid, varid, name, (UIntPtr)(uint)bytes.Length, bytes);
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_put_att_uchar")]
        private static extern int nc_put_att_uchar_native(int ncid, int varid, string name, int xtype, UIntPtr length, byte[] value);

        public static int nc_put_att_uchar(int ncid, int varid, string name, int xtype, int length, byte[] value)
        {
            return nc_put_att_uchar_native(ncid, varid, name, xtype, (UIntPtr)(uint)length, value);
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_put_att_short")]
        private static extern int nc_put_att_short_native(int ncid, int varid, string name, int xtype, UIntPtr length, short[] value);

        public static int nc_put_att_short(int ncid, int varid, string name, int xtype, int length, short[] value)
        {
            return nc_put_att_short_native(ncid, varid, name, xtype, (UIntPtr)(uint)length, value);
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_put_att_int")]
        private static extern int nc_put_att_int_native(int ncid, int varid, string name, int xtype, UIntPtr length, int[] value);

        public static int nc_put_att_int(int ncid, int varid, string name, int xtype, int length, int[] value)
        {
            return nc_put_att_int_native(ncid, varid, name, xtype, (UIntPtr)(uint)length, value);
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_put_att_float")]
        private static extern int nc_put_att_float_native(int ncid, int varid, string name, int xtype, UIntPtr length, float[] value);

        public static int nc_put_att_float(int ncid, int varid, string name, int xtype, int length, float[] value)
        {
            return nc_put_att_float_native(ncid, varid, name, xtype, (UIntPtr)(uint)length, value);
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_put_att_double")]
        private static extern int nc_put_att_double_native(int ncid, int varid, string name, int xtype, UIntPtr length, double[] value);

        public static int nc_put_att_double(int ncid, int varid, string name, int xtype, int length, double[] value)
        {
            return nc_put_att_double_native(ncid, varid, name, xtype, (UIntPtr)(uint)length, value);
        }

        [DllImport(Library, EntryPoint = "nc_get_var_text")]
        private static extern int nc_get_var_text_native(int ncid, int varid, byte[] value);

        public static int nc_get_var_text(int ncid, int varid, StringBuilder value)
        {
            // No count goes to the library, which fills the whole variable. value.Capacity must
            // cover the product of all its dimension lengths, and a zero in the data ends the
            // decoded text early.
            var bytes = new byte[value.Capacity + 1];
            var result = nc_get_var_text_native(ncid, varid, bytes);
            SetText(value, bytes);
            return result;
        }

        [DllImport(Library)]
        public static extern int nc_get_var_uchar(int ncid, int varid, byte[] value);

        [DllImport(Library)]
        public static extern int nc_get_var_short(int ncid, int varid, short[] value);

        [DllImport(Library)]
        public static extern int nc_get_var_int(int ncid, int varid, int[] value);

        [DllImport(Library)]
        public static extern int nc_get_var_float(int ncid, int varid, float[] value);

        [DllImport(Library)]
        public static extern int nc_get_var_double(int ncid, int varid, double[] value);

        [DllImport(Library, EntryPoint = "nc_put_var_text")]
        private static extern int nc_put_var_text_native(int ncid, int varid, byte[] value);

        /// <summary>
        /// Only the array is passed, with no length or terminator. The encoded bytes must cover
        /// every character of the variable.
        /// </summary>
        public static int nc_put_var_text(int ncid, int varid, string value)
        {
            return nc_put_var_text_native(ncid, varid, Encoding.Default.GetBytes(value));
        }

        [DllImport(Library)]
        public static extern int nc_put_var_uchar(int ncid, int varid, byte[] value);

        [DllImport(Library)]
        public static extern int nc_put_var_short(int ncid, int varid, short[] value);

        [DllImport(Library)]
        public static extern int nc_put_var_int(int ncid, int varid, int[] value);

        [DllImport(Library)]
        public static extern int nc_put_var_float(int ncid, int varid, float[] value);

        [DllImport(Library)]
        public static extern int nc_put_var_double(int ncid, int varid, double[] value);

        [DllImport(Library, EntryPoint = "nc_put_vara_text")]
        private static extern int nc_put_vara_text_native(int ncid, int varid, UIntPtr[] start, UIntPtr[] count, byte[] value);

        /// <summary>
        /// start and count need one entry per dimension of the variable. The encoded value must
        /// hold at least the product of the counts: count {2, 8} needs 16 bytes.
        /// </summary>
        public static int nc_put_vara_text(int ncid, int varid, int[] start, int[] count, string value)
        {
            return nc_put_vara_text_native(ncid, varid, Sizes(start), Sizes(count), Encoding.Default.GetBytes(value));
        }

        [DllImport(Library, EntryPoint = "nc_put_vara_uchar")]
        private static extern int nc_put_vara_uchar_native(int ncid, int varid, UIntPtr[] start, UIntPtr[] count, byte[] value);

        public static int nc_put_vara_uchar(int ncid, int varid, int[] start, int[] count, byte[] value)
        {
            return nc_put_vara_uchar_native(ncid, varid, Sizes(start), Sizes(count), value);
        }

        [DllImport(Library, EntryPoint = "nc_put_vara_short")]
        private static extern int nc_put_vara_short_native(int ncid, int varid, UIntPtr[] start, UIntPtr[] count, short[] value);

        public static int nc_put_vara_short(int ncid, int varid, int[] start, int[] count, short[] value)
        {
            return nc_put_vara_short_native(ncid, varid, Sizes(start), Sizes(count), value);
        }

        [DllImport(Library, EntryPoint = "nc_put_vara_int")]
        private static extern int nc_put_vara_int_native(int ncid, int varid, UIntPtr[] start, UIntPtr[] count, int[] value);

        public static int nc_put_vara_int(int ncid, int varid, int[] start, int[] count, int[] value)
        {
            return nc_put_vara_int_native(ncid, varid, Sizes(start), Sizes(count), value);
        }

        [DllImport(Library, EntryPoint = "nc_put_vara_float")]
        private static extern int nc_put_vara_float_native(int ncid, int varid, UIntPtr[] start, UIntPtr[] count, float[] value);

        public static int nc_put_vara_float(int ncid, int varid, int[] start, int[] count, float[] value)
        {
            return nc_put_vara_float_native(ncid, varid, Sizes(start), Sizes(count), value);
        }

        [DllImport(Library, EntryPoint = "nc_put_vara_double")]
        private static extern int nc_put_vara_double_native(int ncid, int varid, UIntPtr[] start, UIntPtr[] count, double[] value);

        public static int nc_put_vara_double(int ncid, int varid, int[] start, int[] count, double[] value)
        {
            return nc_put_vara_double_native(ncid, varid, Sizes(start), Sizes(count), value);
        }
    }
}

namespace Welnovel.Chromatogram.CdfConverter.NetCDF4
{
    using Welnovel.Chromatogram.CdfConverter.Process.NetCDF3;

    /// <summary>
    /// The netCDF-4 calls of the same library: everything of the classic interface plus groups of
    /// unlimited dimensions, chunking, compression, checksums and fill.
    /// </summary>
    public class NetCDF4Wrapper : NetCDF3Wrapper
    {
        /// <summary>
        /// Combine this with the cmode of nc_create to get a netCDF-4 (HDF5) file; the calls of
        /// this class need such a file.
        /// </summary>
        public const int NC_NETCDF4 = 0x1000;
        /// <summary>
        /// Passed as the fletcher32 argument of nc_def_var_fletcher32 to turn the checksum on.
        /// </summary>
        public const int NC_FLETCHER32 = 1;

        [DllImport(Library)]
        public static extern int nc_inq_unlimdims(int ncid, ref int nunlimdims, int[] unlimdimids);

        [DllImport(Library, EntryPoint = "nc_def_var_chunking")]
        private static extern int nc_def_var_chunking_native(int ncid, int varid, int storage, UIntPtr[] chunksizes);

        /// <summary>
        /// chunksizes needs one entry per dimension of the variable. Like the other definition
        /// calls, this one belongs in define mode, before nc_enddef.
        /// </summary>
        public static int nc_def_var_chunking(int ncid, int varid, int storage, int[] chunksizes)
        {
            return nc_def_var_chunking_native(ncid, varid, storage, Sizes(chunksizes));
        }

        [DllImport(Library, EntryPoint = "nc_inq_var_chunking")]
        private static extern int nc_inq_var_chunking_native(int ncid, int varid, ref int storage, UIntPtr[] chunksizes);

        public static int nc_inq_var_chunking(int ncid, int varid, ref int storage, int[] chunksizes)
        {
            // The native array is sized from chunksizes, so the caller must allocate it with one
            // slot per dimension. The results are narrowed back into it afterwards.
            var sizes = new UIntPtr[chunksizes.Length];
            var result = nc_inq_var_chunking_native(ncid, varid, ref storage, sizes);
            for (var i = 0; i < sizes.Length; i++)
                chunksizes[i] = (int)sizes[i].ToUInt64();
            return result;
        }

        /// <summary>
        /// shuffle and deflate are flags (0 or 1), and deflateLevel runs from 0 to 9.
        /// </summary>
        [DllImport(Library)]
        public static extern int nc_def_var_deflate(int ncid, int varid, int shuffle, int deflate, int deflateLevel);

        [DllImport(Library)]
        public static extern int nc_def_var_fletcher32(int ncid, int varid, int fletcher32);

        /// <summary>
        /// fillValue must point at one value of the variable's own type and stay fixed in memory
        /// for the call.
        /// </summary>
        [DllImport(Library)]
        public static extern int nc_def_var_fill(int ncid, int varid, int noFill, IntPtr fillValue);
    }
}
