using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.Converter.NetCDFPlugin.Helpers
{
    #region NetCdfException

    /// <summary>
    /// Exception for an error code which is returned by the NetCDF native library.
    /// </summary>
    public class NetCdfException : InvalidOperationException
    {
        /// <summary>
        /// Error code.
        /// </summary>
        public int ErrorCode { get; private set; }

        public NetCdfException(int errorCode)
        {
            ErrorCode = errorCode;
        }
    }

    #endregion

    #region NetCdfBase

    /// <summary>
    /// Base access class to the NetCDF interface.
    /// </summary>
    public abstract class NetCdfBase : IDisposable
    {
        protected int Handle;

        #region Methodes

        protected void Check(int errorCode)
        {
            if (errorCode != Result.NOERR)
            {
                throw new NetCdfException(errorCode);
            }
        }

        /// <summary>
        /// Closes the file.
        /// </summary>
        public void Close()
        {
            if (Handle != 0)
            {
                Check(NetCdf.nc_close(Handle));
            }

            // Handle is reset so that a second Close or Dispose skips nc_close.
            Handle = 0;
        }

        void IDisposable.Dispose()
        {
            Close();
        }

        protected int GetDimensionId(string name)
        {
            int result;
            Check(NetCdf.nc_inq_dimid(Handle, name, out result));

            return result;
        }

        protected int GetVariableId(string name)
        {
            int result;
            Check(NetCdf.nc_inq_varid(Handle, name, out result));

            return result;
        }

        protected int GetAttributeVariableId(string name)
        {
            // A null or empty variable name maps to -1, NetCDF's global id, so the attribute
            // belongs to the file rather than to a variable.
            return !string.IsNullOrEmpty(name) ? GetVariableId(name) : -1;
        }

        #endregion

        #region Consts

        protected static readonly Encoding Encoding = Encoding.Default;

        #endregion
    }

    #endregion

    #region NetCdfWriter

    public class NetCdfWriter : NetCdfBase
    {
        #region Constructors

        public NetCdfWriter(string path)
        {
            Check(NetCdf.nc_create(path, NetCdf.FileMode.Clobber, out Handle));
            // nc_create leaves a new file in define mode, so the flag starts true to match.
            _isDefinition = true;
        }

        #endregion

        #region Fields

        private bool _isDefinition;

        #endregion

        #region Properties

        /// <summary>
        /// Whether the file is in definition mode or in data mode.
        /// </summary>
        protected bool IsDefinition
        {
            get
            {
                return _isDefinition;
            }
            set
            {
                // nc_redef and nc_enddef are called only on an actual switch, since NetCDF rejects
                // redef while already in define mode and enddef while in data mode.
                if (_isDefinition == value)
                {
                    return;
                }

                Check(value ? NetCdf.nc_redef(Handle) : NetCdf.nc_enddef(Handle));

                _isDefinition = value;
            }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Defines a dimension for the file.
        /// </summary>
        /// <param name="dimension">Dimension name.</param>
        /// <param name="size">Dimension size.</param>
        public int DefineDimension(string dimension, int size)
        {
            IsDefinition = true;

            int result;
            Check(NetCdf.nc_def_dim(Handle, dimension, size, out result));
            return result;
        }

        /// <summary>
        /// Defines a variable in the file.
        /// </summary>
        /// <param name="variable">Variable name.</param>
        /// <param name="type">Variable type.</param>
        /// <param name="dimensions">List of defined dimensions.</param>
        public int DefineVariable(string variable, Type type, params string[] dimensions)
        {
            IsDefinition = true;

            // The array has at least one slot, so a scalar variable still passes a non-empty
            // array. The count given to nc_def_var stays dimensions.Length, so the variable gets
            // zero dimensions.
            var dimensionIds = new int[Math.Max(1, dimensions.Length)];

            int result;
            for (int index = 0; index < dimensions.Length; index++)
            {
                // Every named dimension must already be defined in this file, because it is looked
                // up by name.
                dimensionIds[index] = GetDimensionId(dimensions[index]);
            }

            Check(
                NetCdf.nc_def_var(
                            Handle,
                            variable,
                            NetCdf.ToNcType(type),
                            dimensions.Length,
                            dimensionIds,
                            out result));
            return result;
        }

        /// <summary>
        /// Creates an integer attribute.
        /// </summary>
        /// <param name="variable">Variable name.</param>
        /// <param name="attribute">Attribute name.</param>
        /// <param name="values">Attribute value.</param>
        public void DefineIntegerAttribute(string variable, string attribute, params int[] values)
        {
            IsDefinition = true;

            Check(NetCdf.nc_put_att_int(Handle, GetAttributeVariableId(variable), attribute, NetCdf.NcType.NC_INT, values.Length, values));
        }

        /// <summary>
        /// Creates an float attribute.
        /// </summary>
        /// <param name="variable">Variable name.</param>
        /// <param name="attribute">Attribute name.</param>
        /// <param name="values">Attribute value.</param>
        public void DefineFloatAttribute(string variable, string attribute, params float[] values)
        {
            IsDefinition = true;

            Check(NetCdf.nc_put_att_float(Handle, GetAttributeVariableId(variable), attribute, NetCdf.NcType.NC_DOUBLE, values.Length, values));
        }

        /// <summary>
        /// Creates an string attribute.
        /// </summary>
        /// <param name="variable">Variable name.</param>
        /// <param name="attribute">Attribute name.</param>
        /// <param name="value">Attribute value.</param>
        public void DefineStringAttribute(string variable, string attribute, string value)
        {
            IsDefinition = true;

            Check(NetCdf.nc_put_att_text(Handle, GetAttributeVariableId(variable), attribute, value.Length, value));
        }

        /// <summary>
        /// Writes integer variable in the file.
        /// </summary>
        /// <param name="variable">Variable name.</param>
        /// <param name="value">Integer value.</param>
        /// <param name="indexes">Index of variable in the file.</param>
        public void SetIntegerVariable(string variable, int value, params int[] indexes)
        {
            // Writing values requires data mode. A later Define call switches back through
            // nc_redef.
            IsDefinition = false;

            // With no indexes, the whole variable is written, as for a scalar. Otherwise one
            // element is written at the position given by one index per dimension.
            Check(
                    indexes.Length != 0
                    ? NetCdf.nc_put_var1_int(Handle, GetVariableId(variable), indexes, new[] { value })
                    : NetCdf.nc_put_var_int(Handle, GetVariableId(variable), BitConverter.GetBytes(value)));
        }

        /// <summary>
        /// Writes float variable in the file.
        /// </summary>
        /// <param name="variable">Variable name.</param>
        /// <param name="value">Float value.</param>
        /// <param name="indexes">Index of variable in the file.</param>
        public void SetFloatVariable(string variable, float value, params int[] indexes)
        {
            IsDefinition = false;

            Check(indexes.Length != 0
                    ? NetCdf.nc_put_var1_float(Handle, GetVariableId(variable), indexes, new[] { value })
                    : NetCdf.nc_put_var_float(Handle, GetVariableId(variable), BitConverter.GetBytes(value)));
        }

        /// <summary>
        /// Writes string variable in the file. Variable must be defined with character NC_CHAR type.
        /// </summary>
        /// <param name="variable">Variable name.</param>
        /// <param name="value">String value.</param>
        public void SetStringVariable(string variable, string value, params int[] indexes)
        {
            IsDefinition = false;

            var valueBytes = Encoding.GetBytes(value);

            // A text variable has a trailing character dimension. The caller's indexes select one
            // record, and the write covers the whole string along that last axis. For example,
            // indexes {3} and "abc" give start {3, 0} and count {1, 3}.
            var newIndexes = new int[indexes.Length + 1];
            var stringOffsets = new int[indexes.Length + 1];
            for (int index = 0; index < indexes.Length; index++)
            {
                newIndexes[index] = indexes[index];
                stringOffsets[index] = 1;
            }

            newIndexes[indexes.Length] = 0;
            // The count is the encoded byte length, not the character count, so it depends on the
            // Encoding used above.
            stringOffsets[indexes.Length] = valueBytes.Length;

            Check(NetCdf.nc_put_vara_text(Handle, GetVariableId(variable), newIndexes, stringOffsets, valueBytes));
        }

        #endregion
    }

    #endregion
}
