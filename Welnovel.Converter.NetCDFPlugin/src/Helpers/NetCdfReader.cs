/*
 * Reads NetCDF data through native library calls. The constructor opens a file read-only and
 * stores its handle, and each getter then looks up a dimension, attribute or variable by name and
 * reads one value or string. Native status codes pass through Check, whose failures the getters
 * catch as NetCdfException. The getters turn the matching not-found codes into null and rethrow
 * every other error.
 */
using System;
using System.Text;
using Welnovel.Converter.CommonTypes.Helpers;


namespace Welnovel.Converter.NetCDFPlugin.Helpers
{

    public class NetCdfReader : NetCdfBase
    {
        #region Methods

        /// <summary>
        /// Returns null only when the dimension name is unknown; any other failure propagates.
        /// </summary>
        public int? GetDimensionLength(string dimension)
        {
            try
            {
                int length;

                Check(NetCdf.nc_inq_dimlen(Handle, GetDimensionId(dimension), out length));

                return length;
            }
            catch (NetCdfException ex)
            {
                if (ex.ErrorCode == Result.BADDIM)
                {
                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// Returns null when the variable or the attribute is missing; NetCDFChannel passes a null
        /// variable name here for file-level attributes.
        /// </summary>
        public int? GetIntegerAttribute(string variable, string attribute)
        {
            try
            {
                var value = new int[1];

                Check(NetCdf.nc_get_att_int(Handle, GetAttributeVariableId(variable), attribute, value));

                return value[0];
            }
            catch (NetCdfException ex)
            {
                if (ex.ErrorCode == Result.ENOTVAR || ex.ErrorCode == Result.ENOTATT)
                {
                    return null;
                }

                throw;
            }
        }
        public float? GetFloatAttribute(string variable, string attribute)
        {
            try
            {
                var value = new float[1];

                Check(NetCdf.nc_get_att_float(Handle, GetAttributeVariableId(variable), attribute, value));

                return value[0];
            }
            catch (NetCdfException ex)
            {
                if (ex.ErrorCode == Result.ENOTVAR || ex.ErrorCode == Result.ENOTATT)
                {
                    return null;
                }

                throw;
            }
        }
        /// <summary>
        /// The attribute length is asked for first, so the builder has room for every character
        /// before the text is read.
        /// </summary>
        public string GetStringAttribute(string variable, string attribute)
        {
            try
            {
                var varid = GetAttributeVariableId(variable);
                int length;

                Check(NetCdf.nc_inq_attlen(Handle, varid, attribute, out length));

                var value = new StringBuilder(length + 1);

                Check(NetCdf.nc_get_att_text(Handle, varid, attribute, value));

                // The result is cut to the reported length, because NetCDF text attributes need
                // not be NUL-terminated. For example, a length of 5 with only 3 characters in the
                // builder yields 3.
                return value.ToString(0, Math.Min(length, value.Length));
            }
            catch (NetCdfException ex)
            {
                if (ex.ErrorCode == Result.ENOTVAR || ex.ErrorCode == Result.ENOTATT)
                {
                    return null;
                }

                throw;
            }
        }

        public int? GetIntegerVariable(string variable, params int[] indexes)
        {
            try
            {
                var value = new int[1];
                var varid = GetVariableId(variable);

                // With no indexes, an all-zero index of the variable's rank is built, which reads
                // the first element; a scalar variable gets an empty index.
                if (indexes.Length == 0)
                {
                    int dims;
                    Check(NetCdf.nc_inq_varndims(Handle, varid, out dims));
                    indexes = new int[dims];
                }
                Check(NetCdf.nc_get_var1_int(Handle, varid, indexes, value));

                return value[0];
            }
            catch (NetCdfException ex)
            {
                // Only a missing variable gives null; an out-of-range index still throws.
                if (ex.ErrorCode == Result.ENOTVAR)
                {
                    return null;
                }

                throw;
            }
        }
        public float? GetFloatVariable(string variable, params int[] indexes)
        {
            try
            {
                var value = new float[1];
                var varid = GetVariableId(variable);

                if (indexes.Length == 0)
                {
                    int dims;
                    Check(NetCdf.nc_inq_varndims(Handle, varid, out dims));
                    indexes = new int[dims];
                }
                Check(NetCdf.nc_get_var1_float(Handle, varid, indexes, value));

                return value[0];
            }
            catch (NetCdfException ex)
            {
                if (ex.ErrorCode == Result.ENOTVAR)
                {
                    return null;
                }

                throw;
            }
        }
        /// <summary>
        /// Reads one row of a character variable: the given indexes pick the leading dimensions,
        /// and the last dimension is read whole as the string.
        /// </summary>
        public string GetStringVariable(string variable, params int[] indexes)
        {
            try
            {
                var varid = GetVariableId(variable);
                int lastdim;
                int dims;

                Check(NetCdf.nc_inq_varndims(Handle, varid, out dims));
                var dimids = new int[dims];
                Check(NetCdf.nc_inq_vardimid(Handle, varid, dimids));
                // The length of the last dimension sets the size of the byte buffer.
                Check(NetCdf.nc_inq_dimlen(Handle, dimids[dimids.Length - 1], out lastdim));
                var value = new byte[lastdim];

                // For example, indexes {2} on a variable shaped [n, 32] give a start of {2, 0} and
                // a count of {1, 32}.
                var indices = new int[indexes.Length + 1];
                var lengths = new int[indexes.Length + 1];

                for (var i = 0; i < indexes.Length; i++)
                {
                    indices[i] = indexes[i];
                    lengths[i] = 1;
                }
                indices[indexes.Length] = 0;
                lengths[indexes.Length] = value.Length;

                Check(NetCdf.nc_get_vara_text(Handle, varid, indices, lengths, value));

                // The fixed-width row is padded with NUL bytes, so these are trimmed after
                // decoding.
                return Encoding.GetString(value).TrimEnd('\0');
            }
            catch (NetCdfException ex)
            {
                if (ex.ErrorCode == Result.ENOTVAR)
                {
                    return null;
                }

                throw;
            }
        }

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Opens the file read-only. Any open failure is wrapped in a plain Exception, so callers
        /// never see a NetCdfException from construction.
        /// </summary>
        public NetCdfReader(string path)
        {
            try
            {
                Check(NetCdf.nc_open(path, NetCdf.FileMode.NOWRITE, out Handle));
            }
            catch (NetCdfException ex)
            {
                throw new Exception("Cdf Check",ex);

            }
        }

        #endregion
    }

}
