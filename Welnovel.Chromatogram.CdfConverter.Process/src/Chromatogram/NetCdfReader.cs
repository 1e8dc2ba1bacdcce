/*
 * Reads single values and text from a netCDF file through the native NetCdf calls, using the
 * Handle that the constructor opens read-only. Each getter first resolves an id for a variable or
 * dimension, then runs the native calls through Check. A NetCdfException carrying one of a few
 * listed error codes becomes null, so an absent item reads as missing; any other code is rethrown.
 * Every getter passes Handle, so the constructor must have succeeded first.
 */
namespace Welnovel.Chromatogram.CdfConverter.Process.Chromatogram {
    using System.Text;

    public class NetCdfReader : NetCdfBase {
        public int? GetDimensionLength(string dimension) {
            try {
                int result;
                Check(NetCdf.nc_inq_dimlen(Handle, GetDimensionId(dimension), out result));
                return result;
            }
            catch (NetCdfException exception) {
                // Only this one code turns into null; any other failure is rethrown to the caller.
                if (exception.ErrorCode == -46)
                    return null;
                else
                    throw;
            }
        }

        public int? GetIntegerAttribute(string variable, string attribute) {
            try {
                var result = new int[1];
                Check(NetCdf.nc_get_att_int(Handle, GetAttributeVariableId(variable), attribute, result));
                return result[0];
            }
            catch (NetCdfException exception) {
                // Either of these two codes gives null. The float and string attribute getters use
                // the same mapping.
                if (exception.ErrorCode == -49 || exception.ErrorCode == -43)
                    return null;
                else
                    throw;
            }
        }

        public float? GetFloatAttribute(string variable, string attribute) {
            try {
                var result = new float[1];
                Check(NetCdf.nc_get_att_float(Handle, GetAttributeVariableId(variable), attribute, result));
                return result[0];
            }
            catch (NetCdfException exception) {
                if (exception.ErrorCode == -49 || exception.ErrorCode == -43)
                    return null;
                else
                    throw;
            }
        }

        public string GetStringAttribute(string variable, string attribute) {
            try {
                var variableId = GetAttributeVariableId(variable);
                int length;
                Check(NetCdf.nc_inq_attlen(Handle, variableId, attribute, out length));
                // The builder gets one slot past the stored length. The return below cuts the text
                // to at most that length, so nothing past the stored length is returned.
                var result = new StringBuilder(length + 1);
                Check(NetCdf.nc_get_att_text(Handle, variableId, attribute, result));
                return result.ToString(0, System.Math.Min(length, result.Length));
            }
            catch (NetCdfException exception) {
                if (exception.ErrorCode == -49 || exception.ErrorCode == -43)
                    return null;
                else
                    throw;
            }
        }

        public int? GetIntegerVariable(string variable, params int[] indexes) {
            try {
                var result = new int[1];
                var variableId = GetVariableId(variable);
                // With no indexes the first element of the whole variable is read; with indexes a
                // single element is read.
                if (indexes.Length == 0) {
                    int number;
                    Check(NetCdf.nc_inq_varndims(Handle, variableId, out number));
                    // The new array is all zeros, with one entry per dimension. For example, a 2-D
                    // variable gives {0,0}, and a scalar variable gives an empty array.
                    indexes = new int[number];
                }
                Check(NetCdf.nc_get_var1_int(Handle, variableId, indexes, result));
                return result[0];
            }
            catch (NetCdfException exception) {
                // Unlike the attribute getters, only one code is mapped to null here.
                if (exception.ErrorCode == -49)
                    return null;
                else
                    throw;
            }
        }

        public float? GetFloatVariable(string variable, params int[] indexes) {
            try {
                var result = new float[1];
                var variableId = GetVariableId(variable);
                // This works the same way as the integer variant: it falls back to the origin
                // element when no indexes are given.
                if (indexes.Length == 0) {
                    int number;
                    Check(NetCdf.nc_inq_varndims(Handle, variableId, out number));
                    indexes = new int[number];
                }
                Check(NetCdf.nc_get_var1_float(Handle, variableId, indexes, result));
                return result[0];
            }
            catch (NetCdfException exception) {
                if (exception.ErrorCode == -49)
                    return null;
                else
                    throw;
            }
        }

        public string GetStringVariable(string variable, params int[] indexes) {
            try {
                var variableId = GetVariableId(variable);
                int number;
                Check(NetCdf.nc_inq_varndims(Handle, variableId, out number));
                var dimensions = new int[number];
                Check(NetCdf.nc_inq_vardimid(Handle, variableId, dimensions));
                // The length of the last dimension is taken as the string width, and number is
                // reused to hold it.
                Check(NetCdf.nc_inq_dimlen(Handle, dimensions[dimensions.Length - 1], out number));
                var bytes = new byte[number];
                // The start and count arrays take the caller's indexes plus one slot for the
                // character dimension. For example, with dimensions [n, 32] and indexes {5}, start
                // is {5,0} and count is {1,32}, so the 32 characters of row 5 are read. With no
                // indexes the result is {0} and {32}, which fits a 1-D character variable.
                var start = new int[indexes.Length + 1];
                var count = new int[indexes.Length + 1];
                for (var i = 0; i < indexes.Length; i++) {
                    start[i] = indexes[i];
                    count[i] = 1;
                }
                start[indexes.Length] = 0;
                count[indexes.Length] = bytes.Length;
                Check(NetCdf.nc_get_vara_text(Handle, variableId, start, count, bytes));
                // Trailing NUL characters that pad the fixed-width row are trimmed off.
                return Encoding.GetString(bytes).TrimEnd(char.MinValue);
            }
            catch (NetCdfException exception) {
                if (exception.ErrorCode == -49)
                    return null;
                else
                    throw;
            }
        }

        public NetCdfReader(string path) {
            try {
                Check(NetCdf.nc_open(path, NetCdf.FileMode.Nowrite, out Handle));
            }
            catch (NetCdfException exception) {
                // Any open failure is rethrown as a plain Exception, with the NetCdfException kept
                // as the inner exception.
                throw new System.Exception("Cdf Check", exception);
            }
        }
    }
}
