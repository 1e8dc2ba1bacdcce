using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Welnovel.Converter.NetCDFPlugin.Helpers
{
    /// <summary>
    /// Calls into the native netCDF C library (netcdf.dll; under Mono the .dll.config beside this
    /// assembly maps it to Debian's libnetcdf). Lengths and indexes are size_t there and int here.
    /// </summary>
    public static class NetCdf
    {
        private const string Library = "netcdf.dll";

        public enum FileMode
        {
            /// <summary>
            /// Both are 0, as in netCDF: opening with it is read-only, and creating with it
            /// overwrites an existing file.
            /// </summary>
            NOWRITE = 0x0000,
            Clobber = 0x0000
        }

        public enum NcType
        {
            /// <summary>
            /// These numbers are the netCDF C nc_type codes and must stay as they are.
            /// </summary>
            NC_BYTE = 1,
            NC_CHAR = 2,
            NC_SHORT = 3,
            NC_INT = 4,
            NC_FLOAT = 5,
            NC_DOUBLE = 6
        }

        public static NcType ToNcType(Type type)
        {
            if (type == typeof(byte)) return NcType.NC_BYTE;
            // A string is stored as a char array, so it maps to NC_CHAR.
            if (type == typeof(char) || type == typeof(string)) return NcType.NC_CHAR;
            if (type == typeof(short)) return NcType.NC_SHORT;
            if (type == typeof(int)) return NcType.NC_INT;
            if (type == typeof(float)) return NcType.NC_FLOAT;
            if (type == typeof(double)) return NcType.NC_DOUBLE;
            throw new NotSupportedException(type.ToString());
        }

        private static UIntPtr[] Sizes(int[] values)
        {
            // Casts go through uint, so a negative value wraps: -1 becomes 4294967295.
            return values.Select(value => (UIntPtr)(uint)value).ToArray();
        }

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_open(string path, FileMode mode, out int ncid);

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_create(string path, FileMode mode, out int ncid);

        [DllImport(Library)]
        public static extern int nc_close(int ncid);

        /// <summary>
        /// Dimensions, variables and attributes are defined only between nc_create or nc_redef and
        /// nc_enddef; data is written after nc_enddef.
        /// </summary>
        [DllImport(Library)]
        public static extern int nc_redef(int ncid);

        [DllImport(Library)]
        public static extern int nc_enddef(int ncid);

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_inq_dimid(int ncid, string name, out int dimid);

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_inq_varid(int ncid, string name, out int varid);

        [DllImport(Library)]
        public static extern int nc_inq_varndims(int ncid, int varid, out int ndims);

        /// <summary>
        /// dimids must hold at least the count from nc_inq_varndims, since the library writes that
        /// many.
        /// </summary>
        [DllImport(Library)]
        public static extern int nc_inq_vardimid(int ncid, int varid, int[] dimids);

        [DllImport(Library, EntryPoint = "nc_inq_dimlen")]
        private static extern int nc_inq_dimlen_native(int ncid, int dimid, out UIntPtr length);

        public static int nc_inq_dimlen(int ncid, int dimid, out int length)
        {
            UIntPtr value;
            var result = nc_inq_dimlen_native(ncid, dimid, out value);
            // size_t is cut to int: a length of 2147483648 comes back as -2147483648.
            length = (int)value.ToUInt64();
            return result;
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_inq_attlen")]
        private static extern int nc_inq_attlen_native(int ncid, int varid, string name, out UIntPtr length);

        public static int nc_inq_attlen(int ncid, int varid, string name, out int length)
        {
            UIntPtr value;
            var result = nc_inq_attlen_native(ncid, varid, name, out value);
            length = (int)value.ToUInt64();
            return result;
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_def_dim")]
        private static extern int nc_def_dim_native(int ncid, string name, UIntPtr length, out int dimid);

        public static int nc_def_dim(int ncid, string name, int length, out int dimid)
        {
            // Length 0 defines the unlimited dimension; negative values wrap as in Sizes.
            return nc_def_dim_native(ncid, name, (UIntPtr)(uint)length, out dimid);
        }

        /// <summary>
        /// dimids lists ndims dimensions, slowest-varying first.
        /// </summary>
        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_def_var(int ncid, string name, NcType type, int ndims, int[] dimids, out int varid);

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_put_att_int")]
        private static extern int nc_put_att_int_native(int ncid, int varid, string name, NcType type, UIntPtr length, int[] values);

        /// <summary>
        /// length counts values, not bytes.
        /// </summary>
        public static int nc_put_att_int(int ncid, int varid, string name, NcType type, int length, int[] values)
        {
            return nc_put_att_int_native(ncid, varid, name, type, (UIntPtr)(uint)length, values);
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_put_att_float")]
        private static extern int nc_put_att_float_native(int ncid, int varid, string name, NcType type, UIntPtr length, float[] values);

        public static int nc_put_att_float(int ncid, int varid, string name, NcType type, int length, float[] values)
        {
            return nc_put_att_float_native(ncid, varid, name, type, (UIntPtr)(uint)length, values);
        }

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_put_att_text")]
        private static extern int nc_put_att_text_native(int ncid, int varid, string name, UIntPtr length, byte[] value);

        /// <summary>
        /// The text goes in the ANSI code page (Encoding.Default), as strings are marshalled back,
        /// so the stored length is that of its bytes.
        /// </summary>
        public static int nc_put_att_text(int ncid, int varid, string name, int length, string value)
        {
            // length counts characters of value, and a length beyond it throws
            // ArgumentOutOfRangeException. For example, "abcd" with length 2 stores "ab" as 2
            // bytes, while a multibyte code page may give more bytes than characters.
            var bytes = Encoding.Default.GetBytes(value.Substring(0, length));
            return nc_put_att_text_native(ncid, varid, name, (UIntPtr)(uint)bytes.Length, bytes);
        }

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_get_att_int(int ncid, int varid, string name, int[] values);

        [DllImport(Library, CharSet = CharSet.Ansi)]
        public static extern int nc_get_att_float(int ncid, int varid, string name, float[] values);

        [DllImport(Library, CharSet = CharSet.Ansi, EntryPoint = "nc_get_att_text")]
        private static extern int nc_get_att_text_native(int ncid, int varid, string name, byte[] value);

        /// <summary>
        /// Reads the text into a buffer of the builder's capacity and appends it up to its first
        /// zero byte, decoded as it was written.
        /// </summary>
        public static int nc_get_att_text(int ncid, int varid, string name, StringBuilder value)
        {
            // Capacity, not Length, sizes the buffer. It must be at least the attribute length
            // from nc_inq_attlen, since the library writes the whole attribute.
            var bytes = new byte[value.Capacity];
            var result = nc_get_att_text_native(ncid, varid, name, bytes);
            // Unfilled bytes stay 0, so a larger buffer ends at the attribute's length; with no
            // zero byte, the whole buffer is decoded.
            var end = Array.IndexOf(bytes, (byte)0);
            // Appends, so text already in the builder stays in front.
            value.Append(Encoding.Default.GetString(bytes, 0, end < 0 ? bytes.Length : end));
            return result;
        }

        /// <summary>
        /// For both int and float, the bytes are handed over as they are: they must hold the whole
        /// variable, 4 bytes per value in the machine's byte order.
        /// </summary>
        [DllImport(Library)]
        public static extern int nc_put_var_int(int ncid, int varid, byte[] values);

        [DllImport(Library)]
        public static extern int nc_put_var_float(int ncid, int varid, byte[] values);

        [DllImport(Library, EntryPoint = "nc_put_var1_int")]
        private static extern int nc_put_var1_int_native(int ncid, int varid, UIntPtr[] index, int[] value);

        /// <summary>
        /// index has one entry per variable dimension; value holds the single value.
        /// </summary>
        public static int nc_put_var1_int(int ncid, int varid, int[] index, int[] value)
        {
            return nc_put_var1_int_native(ncid, varid, Sizes(index), value);
        }

        [DllImport(Library, EntryPoint = "nc_put_var1_float")]
        private static extern int nc_put_var1_float_native(int ncid, int varid, UIntPtr[] index, float[] value);

        public static int nc_put_var1_float(int ncid, int varid, int[] index, float[] value)
        {
            return nc_put_var1_float_native(ncid, varid, Sizes(index), value);
        }

        [DllImport(Library, EntryPoint = "nc_put_vara_text")]
        private static extern int nc_put_vara_text_native(int ncid, int varid, UIntPtr[] start, UIntPtr[] count, byte[] value);

        /// <summary>
        /// start and count have one entry per dimension, and value must hold the product of count
        /// in bytes, so count {1, 16} writes 16 chars.
        /// </summary>
        public static int nc_put_vara_text(int ncid, int varid, int[] start, int[] count, byte[] value)
        {
            return nc_put_vara_text_native(ncid, varid, Sizes(start), Sizes(count), value);
        }

        /// <summary>
        /// values must be sized for the whole variable, since the library fills all of it.
        /// </summary>
        [DllImport(Library)]
        public static extern int nc_get_var_int(int ncid, int varid, int[] values);

        [DllImport(Library)]
        public static extern int nc_get_var_float(int ncid, int varid, float[] values);

        [DllImport(Library, EntryPoint = "nc_get_var1_int")]
        private static extern int nc_get_var1_int_native(int ncid, int varid, UIntPtr[] index, int[] value);

        public static int nc_get_var1_int(int ncid, int varid, int[] index, int[] value)
        {
            return nc_get_var1_int_native(ncid, varid, Sizes(index), value);
        }

        [DllImport(Library, EntryPoint = "nc_get_var1_float")]
        private static extern int nc_get_var1_float_native(int ncid, int varid, UIntPtr[] index, float[] value);

        public static int nc_get_var1_float(int ncid, int varid, int[] index, float[] value)
        {
            return nc_get_var1_float_native(ncid, varid, Sizes(index), value);
        }

        [DllImport(Library, EntryPoint = "nc_get_vara_text")]
        private static extern int nc_get_vara_text_native(int ncid, int varid, UIntPtr[] start, UIntPtr[] count, byte[] value);

        public static int nc_get_vara_text(int ncid, int varid, int[] start, int[] count, byte[] value)
        {
            return nc_get_vara_text_native(ncid, varid, Sizes(start), Sizes(count), value);
        }
    }

    /// <summary>
    /// Error codes of the netCDF library.
    /// </summary>
    public static class Result
    {
        /// <summary>
        /// Same numbers as netCDF's NC_NOERR, NC_ENOTATT, NC_EBADDIM and NC_ENOTVAR.
        /// </summary>
        public const int NOERR = 0;
        public const int ENOTATT = -43;
        public const int BADDIM = -46;
        public const int ENOTVAR = -49;
    }
}
