namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using Welnovel.Data.NetCDF;
    using Welnovel.Chromatogram.CdfConverter.NetCDF4;
    using Welnovel.Chromatogram.CdfConverter.Process.NetCDF3;

    /// <summary>
    /// Class NetCDF3Helper.
    /// </summary>
    [Serializable]
    public class NetCDF3Helper
    {
        /// <summary>
        /// The name of the attribute that holds the last written position of a one-dim. unlimited variable.
        /// </summary>
        protected const string LastPosition = "_lastPosition";

        /// <summary>
        /// Gets or sets the error code for current function execution state.
        /// </summary>
        public int Res
        {
            get
            {
                return this._res;
            }

            internal set
            {
                this._res = value;
                if (value != 0)
                {
                    this.WasErrors = true;
                }

                this.ResDescription = GetErrorMessage(value);
            }
        }

        /// <summary>
        /// Gets the nc file descriptor.
        /// </summary>
        protected int Ncid;

        /// <summary>
        /// Gets the nc file descriptions about the error in last executed function of this object.
        /// </summary>
        public string ResDescription { get; private set; }

        /// <summary>
        /// Gets or sets the value, indicating whether during the Nc file handling there were some errors or the file handling was successful.
        /// </summary>
        public bool WasErrors { get; private set; }

        /// <summary>
        /// Gets or sets a collection of variables in the nc file.
        /// </summary>
        public VariableCollection Variables { get; set; }

        /// <summary>
        /// Gets or sets the type of object that uses this helper with different libraries.
        /// </summary>
        private Type ObjType
        {
            set
            {
                this._objType = value;
                _cdf4 = this._objType == typeof(NetCDF4Helper);
            }
        }

        private int _res;

        /// <summary>
        /// _ndims - number of dimensions in the current nc file, and vars and attributes.
        /// </summary>
        private int _ndims;

        /// <summary>
        /// _nvars - number of variables in the current nc file.
        /// </summary>
        private int _nvars;

        /// <summary>
        /// _natts - number of atributes in the current nc file.
        /// </summary>
        private int _natts;

        private Type _objType;

        /// <summary>
        /// Shows whether you have to use netcdf4 or netcdf3 wrapper.
        /// </summary>
        private static bool _cdf4;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetCDF3Helper"/> class.
        /// </summary>
        public NetCDF3Helper()
        {
            ObjType = GetType();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetCDF3Helper"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        protected NetCDF3Helper(Type type)
        {
            ObjType = type;
        }

        /// <summary>
        /// Gets the version of a library.
        /// </summary>
        /// <returns>The version of a library.</returns>
        public static string GetVersion()
        {
            IntPtr p = _cdf4 ? NetCDF4Wrapper.nc_inq_libvers() : NetCDF3Wrapper.nc_inq_libvers();
            return Marshal.PtrToStringAnsi(p);
        }

        /// <summary>
        /// Get an error message from the error code.
        /// </summary>
        /// <param name="code">Code of the error.</param>
        /// <returns>Message, describing the error.</returns>
        public static string GetErrorMessage(int code)
        {
            IntPtr p = _cdf4 ? NetCDF4Wrapper.nc_strerror(code) : NetCDF3Wrapper.nc_strerror(code);
            return Marshal.PtrToStringAnsi(p);
        }

        /// <summary>
        /// Opens a file for only reading, with or without a cache of values.
        /// </summary>
        /// <param name="ncFile">A file name.</param>
        /// <param name="getValues">If true, after open will open a file with variables and their values, otherwise
        /// will open a file with variables, but without values.</param>
        /// <returns>An error code.</returns>
        public int OpenRead(string ncFile, bool getValues = false)
        {
            WasErrors = false;
            Res = _cdf4 ? NetCDF4Wrapper.nc_open(ncFile, 0, ref Ncid) : NetCDF3Wrapper.nc_open(ncFile, 0, ref Ncid);
            if (Res == 0)
            {
                Variables = getValues ? GetVariables() : GetVariablesWithoutValues();
            }
            else
            {
                Variables = null;
            }

            return Res;
        }

        /// <summary>
        /// Opens a file for reading and writing, without a cache of values.
        /// </summary>
        /// <param name="ncFile">The file name.</param>
        /// <returns>0 if OK, otherwise - the error code.</returns>
        public int OpenWrite(string ncFile)
        {
            WasErrors = false;
            Res = _cdf4 ? NetCDF4Wrapper.nc_open(ncFile, 1, ref Ncid) : NetCDF3Wrapper.nc_open(ncFile, 1, ref Ncid);
            Variables = Res == 0 ? GetVariablesWithoutValues() : null;
            return Res;
        }

        /// <summary>
        /// Opens a file for reading and writing (without variables and their values cache
        /// (if there was previous opening)) without refreshing variables, but reading the variables if Variables container
        /// currently contains null.
        /// </summary>
        /// <param name="ncFile">The nc file.</param>
        /// <param name="getVarsIfNull">if set to <c>true</c> [get vars if null].</param>
        /// <returns>An error - if there is an error, otherwise <c>NC_NO_ERR</c>.</returns>
        public int OpenWriteNotRefreshingVariables(string ncFile, bool getVarsIfNull = true)
        {
            WasErrors = false;
            Res = _cdf4 ? NetCDF4Wrapper.nc_open(ncFile, 1, ref Ncid) : NetCDF3Wrapper.nc_open(ncFile, 1, ref Ncid);
            if (Res == 0 & getVarsIfNull && Variables == null)
            {
                Variables = GetVariablesWithoutValues();
            }

            return Res;
        }

        /// <summary>
        /// Creates a new nc file.
        /// </summary>
        /// <param name="newNcFile">The file name.</param>
        /// <returns><c>NC_NO_ERR</c> if OK, otherwise - an error code.</returns>
        public int Create(string newNcFile)
        {
            Res = _cdf4 ? NetCDF4Wrapper.nc_create(newNcFile, 0, ref Ncid) : NetCDF3Wrapper.nc_create(newNcFile, 0, ref Ncid);
            Variables = null;
            return Res;
        }

        /// <summary>
        /// Closes the current opened nc file.
        /// </summary>
        public void Close()
        {
            Res = _cdf4 ? NetCDF4Wrapper.nc_close(Ncid) : NetCDF3Wrapper.nc_close(Ncid);
            if (Res == 0)
            {
                Variables = null;
            }
        }

        /// <summary>
        /// Gets the dimensions info of the opened nc file.
        /// </summary>
        /// <returns>Collection of the existing dimensions.</returns>
        public DimensionCollection GetDimensions()
        {
            Res = _cdf4 ? NetCDF4Wrapper.nc_inq_ndims(Ncid, ref this._ndims) : NetCDF3Wrapper.nc_inq_ndims(Ncid, ref this._ndims);
            var name = new StringBuilder();
            int len = 0;
            var dimension = new DimensionCollection();
            int unlimitedDim = 0;
            int numUnlimited = 0;
            var unlimitedDimIds = new int[_cdf4 ? 1024 : 10];
            if (_cdf4)
            {
                Res = NetCDF4Wrapper.nc_inq_unlimdims(Ncid, ref numUnlimited, unlimitedDimIds);
                Array.Resize(ref unlimitedDimIds, numUnlimited);
            }
            else
            {
                Res = NetCDF3Wrapper.nc_inq_unlimdim(Ncid, ref unlimitedDim);
                unlimitedDimIds = new[] { unlimitedDim };
            }

            for (int i = 0; i < this._ndims; i++)
            {
                Res = _cdf4 ? NetCDF4Wrapper.nc_inq_dim(Ncid, i, name, ref len) : NetCDF3Wrapper.nc_inq_dim(Ncid, i, name, ref len);
                dimension.AddDimension(name.ToString(), len, i, unlimitedDimIds.Contains(i));
            }

            return dimension;
        }

        /// <summary>
        /// Sets the dimensions in the file.
        /// </summary>
        /// <param name="dc">The collection of dimensions.</param>
        public void SetDimensions(DimensionCollection dc)
        {
            for (int i = 0; i < dc.Count; i++)
            {
                SetDimension(dc[i]);
            }
        }

        /// <summary>
        /// Sets the dimension in the opened nc file.
        /// </summary>
        /// <param name="dimension">Dimension to create.</param>
        private void SetDimension(Dimension dimension)
        {
            int id = 0;
            Res = _cdf4 ? NetCDF4Wrapper.nc_def_dim(Ncid, dimension.Name, dimension.IsUnlimited ? 0 : dimension.Length, ref id) : NetCDF3Wrapper.nc_def_dim(Ncid, dimension.Name, dimension.IsUnlimited ? 0 : dimension.Length, ref id);
            if (Res == 0)
            {
                dimension.DimId = id;
            }
        }

        /// <summary>
        /// Creates a string dimesions in the currently opened nc file.
        /// </summary>
        /// <param name="coll">The collection of dimensions to which the additional dimensions must be added.</param>
        /// <param name="lengths">The lengths.</param>
        /// <returns>
        /// The new dimensions created.
        /// </returns>
        public Dimension[] CreateStringDimesions(DimensionCollection coll, int[] lengths)
        {
            var res = new Dimension[lengths.Length];
            for (int i = 0; i < lengths.Length; i++)
            {
                res[i] = new Dimension(coll, string.Format("_{0}_byte_string", lengths[i]), lengths[i], -1, false);
            }

            return res;
        }

        /// <summary>
        /// Refreshes the variables collection and values with
        /// the information from currently opened file.
        /// </summary>
        /// <returns><c>true</c> if there were no errors, otherwise - <c>false</c>.</returns>
        public bool RefreshVariables()
        {
            Variables = GetVariables();
            return (Variables != null);
        }

        /// <summary>
        /// Gets all the variables and attributes.
        /// </summary>
        /// <returns>A collection of the nc variables.</returns>
        public VariableCollection GetVariables()
        {
            Res = _cdf4 ? NetCDF4Wrapper.nc_inq_nvars(Ncid, ref this._nvars) : NetCDF3Wrapper.nc_inq_nvars(Ncid, ref this._nvars);
            StringBuilder name = new StringBuilder();
            StringBuilder attrname = new StringBuilder();
            StringBuilder dimNamesSb = new StringBuilder();
            int attrType = 0;
            int xType = 0;
            int k = 0;
            int ndimsP = 0;
            int natts = 0;
            int numUnlimited = 0;
            var resVariable = new VariableCollection();
            for (int varid = 0; varid < this._nvars; varid++)
            {
                int[] dimIds = new int[1024];
                Res = _cdf4 ? NetCDF4Wrapper.nc_inq_var(Ncid, varid, name, ref xType, ref ndimsP, dimIds, ref natts) : NetCDF3Wrapper.nc_inq_var(Ncid, varid, name, ref xType, ref ndimsP, dimIds, ref natts);
                Array.Resize(ref dimIds, ndimsP);
                AttrCollection currentAttrCollection = new AttrCollection();
                for (int attnum = 0; attnum < natts; attnum++)
                {
                    Res = _cdf4 ? NetCDF4Wrapper.nc_inq_attname(Ncid, varid, attnum, attrname) : NetCDF3Wrapper.nc_inq_attname(Ncid, varid, attnum, attrname);
                    Res = _cdf4 ? NetCDF4Wrapper.nc_inq_att(Ncid, varid, attrname.ToString(), ref attrType, ref k) : NetCDF3Wrapper.nc_inq_att(Ncid, varid, attrname.ToString(), ref attrType, ref k);
                    switch ((Nc3Type)attrType)
                    {
                        case Nc3Type.NC_CHAR:
                            StringBuilder s = new StringBuilder(k);
                            Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_text(Ncid, varid, attrname.ToString(), s) : NetCDF3Wrapper.nc_get_att_text(Ncid, varid, attrname.ToString(), s);
                            char[] charBuffer = new char[s.Length];
                            s.CopyTo(0, charBuffer, 0, s.Length);
                            currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, charBuffer, attrType);
                            break;
                        case Nc3Type.NC_BYTE:
                            byte[] byteBuffer = new byte[k];
                            Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_uchar(Ncid, varid, attrname.ToString(), byteBuffer) : NetCDF3Wrapper.nc_get_att_uchar(Ncid, varid, attrname.ToString(), byteBuffer);
                            currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, byteBuffer, attrType);
                            break;
                        case Nc3Type.NC_INT:
                            int[] intBuffer = new int[k];
                            Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_int(Ncid, varid, attrname.ToString(), intBuffer) : NetCDF3Wrapper.nc_get_att_int(Ncid, varid, attrname.ToString(), intBuffer);
                            currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, intBuffer, attrType);
                            break;
                        case Nc3Type.NC_SHORT:
                            short[] shortBuffer = new short[k];
                            Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_short(Ncid, varid, attrname.ToString(), shortBuffer) : NetCDF3Wrapper.nc_get_att_short(Ncid, varid, attrname.ToString(), shortBuffer);
                            currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, shortBuffer, attrType);
                            break;
                        case Nc3Type.NC_FLOAT:
                            float[] floatBuffer = new float[k];
                            Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_float(Ncid, varid, attrname.ToString(), floatBuffer) : NetCDF3Wrapper.nc_get_att_float(Ncid, varid, attrname.ToString(), floatBuffer);
                            currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, floatBuffer, attrType);
                            break;
                        case Nc3Type.NC_DOUBLE:
                            double[] doubleBuffer = new double[k];
                            Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_double(Ncid, varid, attrname.ToString(), doubleBuffer) : NetCDF3Wrapper.nc_get_att_double(Ncid, varid, attrname.ToString(), doubleBuffer);
                            currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, doubleBuffer, attrType);
                            break;
                    }
                }

                var dims = new int[ndimsP];
                var dimensions = new Dimension[ndimsP];
                int tmpUnlimDimId = 0;
                numUnlimited = 0;
                int[] unlimitedDimIds = new int[_cdf4 ? 1024 : 10];
                if (_cdf4)
                {
                    Res = NetCDF4Wrapper.nc_inq_unlimdims(Ncid, ref numUnlimited, unlimitedDimIds);
                    Array.Resize(ref unlimitedDimIds, numUnlimited);
                }
                else
                {
                    Res = NetCDF3Wrapper.nc_inq_unlimdim(Ncid, ref tmpUnlimDimId);
                    unlimitedDimIds = new[] { tmpUnlimDimId };
                }

                for (int j = 0; j < ndimsP; j++)
                {
                    Res = _cdf4 ? NetCDF4Wrapper.nc_inq_dim(Ncid, dimIds[j], dimNamesSb, ref dims[j]) : NetCDF3Wrapper.nc_inq_dim(Ncid, dimIds[j], dimNamesSb, ref dims[j]);
                    bool unlimited = unlimitedDimIds.Contains(dimIds[j]);
                    dimensions[j] = new Dimension(dimNamesSb.ToString(), dims[j], dimIds[j], unlimited);
                }

                int lengthV = 1;
                foreach (int qq in dims)
                {
                    lengthV *= qq;
                }

                switch ((Nc3Type)xType)
                {
                    case Nc3Type.NC_BYTE:
                        var byteBuffer = new byte[lengthV];
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_uchar(Ncid, varid, byteBuffer) : NetCDF3Wrapper.nc_get_var_uchar(Ncid, varid, byteBuffer);
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), byteBuffer, varid, currentAttrCollection);
                        break;
                    case Nc3Type.NC_CHAR:
                        var strBuffer = new StringBuilder(lengthV);
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_text(Ncid, varid, strBuffer) : NetCDF3Wrapper.nc_get_var_text(Ncid, varid, strBuffer);
                        var charBuffer = new char[strBuffer.Length];
                        strBuffer.CopyTo(0, charBuffer, 0, strBuffer.Length);
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), charBuffer, varid, currentAttrCollection);
                        break;
                    case Nc3Type.NC_DOUBLE:
                        var doubleBuffer = new double[lengthV];
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_double(Ncid, varid, doubleBuffer) : NetCDF3Wrapper.nc_get_var_double(Ncid, varid, doubleBuffer);
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), doubleBuffer, varid, currentAttrCollection);
                        break;
                    case Nc3Type.NC_INT:
                        var intBuffer = new int[lengthV];
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_int(Ncid, varid, intBuffer) : NetCDF3Wrapper.nc_get_var_int(Ncid, varid, intBuffer);
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), intBuffer, varid, currentAttrCollection);
                        break;
                    case Nc3Type.NC_FLOAT:
                        var floatBuffer = new float[lengthV];
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_float(Ncid, varid, floatBuffer) : NetCDF3Wrapper.nc_get_var_float(Ncid, varid, floatBuffer);
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), floatBuffer, varid, currentAttrCollection);
                        break;
                    case Nc3Type.NC_SHORT:
                        var shortBuffer = new short[lengthV];
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_short(Ncid, varid, shortBuffer) : NetCDF3Wrapper.nc_get_var_short(Ncid, varid, shortBuffer);
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), shortBuffer, varid, currentAttrCollection);
                        break;
                }
            }

            return resVariable;
        }

        /// <summary>
        /// Gets all variables and their attributes, but not their values.
        /// </summary>
        /// <returns>A collection of variables without values.</returns>
        public VariableCollection GetVariablesWithoutValues()
        {
            Res = _cdf4 ? NetCDF4Wrapper.nc_inq_nvars(Ncid, ref this._nvars) : NetCDF3Wrapper.nc_inq_nvars(Ncid, ref this._nvars);
            StringBuilder name = new StringBuilder();
            StringBuilder dimNamesSb = new StringBuilder();
            int xType = 0;
            int ndimsP = 0;
            int natts = 0;
            var resVariable = new VariableCollection();
            for (int varid = 0; varid < this._nvars; varid++)
            {
                int[] dimIds = new int[1024];
                Res = _cdf4 ? NetCDF4Wrapper.nc_inq_var(Ncid, varid, name, ref xType, ref ndimsP, dimIds, ref natts) : NetCDF3Wrapper.nc_inq_var(Ncid, varid, name, ref xType, ref ndimsP, dimIds, ref natts);
                Array.Resize(ref dimIds, ndimsP);
                int[] dims = new int[ndimsP];
                var dimensions = new Dimension[ndimsP];
                int tmpUnlimDimId = 0;
                int numUnlimited = 0;
                int[] unlimitedDimIds = new int[_cdf4 ? 1024 : 10];
                if (_cdf4)
                {
                    Res = NetCDF4Wrapper.nc_inq_unlimdims(Ncid, ref numUnlimited, unlimitedDimIds);
                    Array.Resize(ref unlimitedDimIds, numUnlimited);
                }
                else
                {
                    Res = NetCDF3Wrapper.nc_inq_unlimdim(Ncid, ref tmpUnlimDimId);
                    unlimitedDimIds = new[] { tmpUnlimDimId };
                }

                for (int j = 0; j < ndimsP; j++)
                {
                    Res = _cdf4 ? NetCDF4Wrapper.nc_inq_dim(Ncid, dimIds[j], dimNamesSb, ref dims[j]) : NetCDF3Wrapper.nc_inq_dim(Ncid, dimIds[j], dimNamesSb, ref dims[j]);
                    bool unlimited = unlimitedDimIds.Contains(dimIds[j]);
                    dimensions[j] = new Dimension(dimNamesSb.ToString(), dims[j], dimIds[j], unlimited);
                }

                switch ((Nc3Type)xType)
                {
                    case Nc3Type.NC_BYTE:
                        var byteBuffer = new byte[0];
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), byteBuffer, varid, null);
                        break;
                    case Nc3Type.NC_CHAR:
                        var charBuffer = new char[0];
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), charBuffer, varid, null);
                        break;
                    case Nc3Type.NC_DOUBLE:
                        var doubleBuffer = new double[0];
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), doubleBuffer, varid, null);
                        break;
                    case Nc3Type.NC_INT:
                        var intBuffer = new int[0];
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), intBuffer, varid, null);
                        break;
                    case Nc3Type.NC_FLOAT:
                        var floatBuffer = new float[0];
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), floatBuffer, varid, null);
                        break;
                    case Nc3Type.NC_SHORT:
                        var shortBuffer = new short[0];
                        resVariable.AddVariable(name.ToString(), xType, dimensions.ToList(), shortBuffer, varid, null);
                        break;
                }
            }

            return resVariable;
        }

        /// <summary>
        /// Sets collection of variables to the currently opened nc file.
        /// </summary>
        /// <param name="vc">The Collection of variables.</param>
        /// <param name="addLastPositionPointer">if set to <c>true</c>, the system will add
        /// a special attribute to the one-dim. unlimited variables, that will indicate the last position
        /// of written data in the variable.
        /// </param>
        public void SetVariables(VariableCollection vc, bool addLastPositionPointer = true)
        {
            SetVariablesStructureAndAttributes(vc, addLastPositionPointer);
            EndDef();
            SetVariablesValues(vc);
        }

        /// <summary>
        /// Makes the permanent change to the structure of variables in the currently opened file to
        /// the mode, that allows changin only the variable values without changing the structure and
        /// attributes.
        /// </summary>
        private void EndDef()
        {
            Res = _cdf4 ? NetCDF4Wrapper.nc_enddef(Ncid) : NetCDF3Wrapper.nc_enddef(Ncid);
        }

        /// <summary>
        /// Sets the variables values.
        /// </summary>
        /// <param name="vc">A collection of variables.</param>
        private void SetVariablesValues(VariableCollection vc)
        {
            for (int i = 0; i < vc.Count; i++)
            {
                SetVariableValue(vc[i]);
            }
        }

        /// <summary>
        /// Sets the value and saves it to the nc file.
        /// </summary>
        /// <param name="variable">The variable to save.</param>
        /// <remarks>
        /// When setting variables, only whole dimensions can be specified;
        /// that is, if you want to write partial data to a multi-dimensional variable,
        /// the starting point ind the size must still be specified for all dimensions.
        /// </remarks>
        private void SetVariableValue(Variable variable)
        {
            bool hasUnl = false;
            int length = 1;
            foreach (Dimension d in variable.Dims)
            {
                if (d.IsUnlimited)
                {
                    hasUnl = true;
                }
                else
                {
                    length *= d.Length;
                }
            }

            if (!hasUnl)
            {
                switch ((Nc3Type)variable.Type)
                {
                    case Nc3Type.NC_BYTE:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_var_uchar(Ncid, variable.VarId, (byte[])variable.Value) : NetCDF3Wrapper.nc_put_var_uchar(Ncid, variable.VarId, (byte[])variable.Value);
                        break;
                    case Nc3Type.NC_CHAR:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_var_text(Ncid, variable.VarId, new string((char[])variable.Value)) : NetCDF3Wrapper.nc_put_var_text(Ncid, variable.VarId, new string((char[])variable.Value));
                        break;
                    case Nc3Type.NC_DOUBLE:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_var_double(Ncid, variable.VarId, (double[])variable.Value) : NetCDF3Wrapper.nc_put_var_double(Ncid, variable.VarId, (double[])variable.Value);
                        break;
                    case Nc3Type.NC_INT:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_var_int(Ncid, variable.VarId, (int[])variable.Value) : NetCDF3Wrapper.nc_put_var_int(Ncid, variable.VarId, (int[])variable.Value);
                        break;
                    case Nc3Type.NC_FLOAT:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_var_float(Ncid, variable.VarId, (float[])variable.Value) : NetCDF3Wrapper.nc_put_var_float(Ncid, variable.VarId, (float[])variable.Value);
                        break;
                    case Nc3Type.NC_SHORT:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_var_short(Ncid, variable.VarId, (short[])variable.Value) : NetCDF3Wrapper.nc_put_var_short(Ncid, variable.VarId, (short[])variable.Value);
                        break;
                }
            }
            else
            {
                var dAmount = ((Array)variable.Value).Length / length;
                var start = new int[variable.Dims.Count];
                var count = new int[variable.Dims.Count];

                for (var i = 0; i < start.Length; i++)
                {
                    start[i] = 0;
                    count[i] = variable.Dims[i].IsUnlimited ? dAmount : variable.Dims[i].Length;
                }

                switch ((Nc3Type)variable.Type)
                {
                    case Nc3Type.NC_BYTE:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_uchar(Ncid, variable.VarId, start, count, (byte[])variable.Value) : NetCDF3Wrapper.nc_put_vara_uchar(Ncid, variable.VarId, start, count, (byte[])variable.Value);
                        break;
                    case Nc3Type.NC_CHAR:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_text(Ncid, variable.VarId, start, count, new string((char[])variable.Value)) : NetCDF3Wrapper.nc_put_vara_text(Ncid, variable.VarId, start, count, new string((char[])variable.Value));
                        break;
                    case Nc3Type.NC_DOUBLE:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_double(Ncid, variable.VarId, start, count, (double[])variable.Value) : NetCDF3Wrapper.nc_put_vara_double(Ncid, variable.VarId, start, count, (double[])variable.Value);
                        break;
                    case Nc3Type.NC_INT:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_int(Ncid, variable.VarId, start, count, (int[])variable.Value) : NetCDF3Wrapper.nc_put_vara_int(Ncid, variable.VarId, start, count, (int[])variable.Value);
                        break;
                    case Nc3Type.NC_FLOAT:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_float(Ncid, variable.VarId, start, count, (float[])variable.Value) : NetCDF3Wrapper.nc_put_vara_float(Ncid, variable.VarId, start, count, (float[])variable.Value);
                        break;
                    case Nc3Type.NC_SHORT:
                        Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_short(Ncid, variable.VarId, start, count, (short[])variable.Value) : NetCDF3Wrapper.nc_put_vara_short(Ncid, variable.VarId, start, count, (short[])variable.Value);
                        break;
                }

                int lassPosAtrIndex = -1;
                for (int i = 0; i < variable.AttrCollection.Count; i++)
                {
                    if (variable.AttrCollection[i].Name == LastPosition)
                    {
                        lassPosAtrIndex = i;
                    }
                }

                if (lassPosAtrIndex != -1)
                {
                    UpdateStart0(variable.VarId, variable.ArrayValue.Length);
                }
            }
        }

        /// <summary>
        /// Saves a specified variable in the specified range of indexes in the file.
        /// </summary>
        /// <param name="varType">Type of the variable (<see cref="Nc3Type"/>).</param>
        /// <param name="varId">Id of a variable in the currently opened file.</param>
        /// <param name="value">Value to save. The type must be consistent with given varType.</param>
        /// <param name="start">An array of size <b>value.Rank</b>, that represents a the indexes of the first elements to which the value will be written.</param>
        /// <param name="count">An array of size <b>value.Rank</b>, that represents a every dimension size of the value.</param>
        /// <returns>0 if there were no errors, -1 for an unknown variable type, otherway - the error code.</returns>
        public int SetVariableValueInBounds(Nc3Type varType, int varId, object value, int[] start, int[] count)
        {
            switch (varType)
            {
                case Nc3Type.NC_BYTE:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_uchar(Ncid, varId, start, count, (byte[])value) : NetCDF3Wrapper.nc_put_vara_uchar(Ncid, varId, start, count, (byte[])value);
                    break;
                case Nc3Type.NC_CHAR:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_text(Ncid, varId, start, count, new string((char[])value)) : NetCDF3Wrapper.nc_put_vara_text(Ncid, varId, start, count, new string((char[])value));
                    break;
                case Nc3Type.NC_DOUBLE:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_double(Ncid, varId, start, count, (double[])value) : NetCDF3Wrapper.nc_put_vara_double(Ncid, varId, start, count, (double[])value);
                    break;
                case Nc3Type.NC_INT:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_int(Ncid, varId, start, count, (int[])value) : NetCDF3Wrapper.nc_put_vara_int(Ncid, varId, start, count, (int[])value);
                    break;
                case Nc3Type.NC_FLOAT:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_float(Ncid, varId, start, count, (float[])value) : NetCDF3Wrapper.nc_put_vara_float(Ncid, varId, start, count, (float[])value);
                    break;
                case Nc3Type.NC_SHORT:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_short(Ncid, varId, start, count, (short[])value) : NetCDF3Wrapper.nc_put_vara_short(Ncid, varId, start, count, (short[])value);
                    break;
                default:
                    return -1;
            }

            return Res;
        }
 
        /// <summary>
        /// Get chunk sizes for variable specified.
        /// </summary>
        /// <param name="variable">A variable to get the chunk sizes for.</param>
        /// <param name="chunkSizes">Will be filled with the proper chunk sizes of the variable.</param>
        /// <returns>
        ///   <c>true</c> if there were no errors, otherwise - <c>false</c>.
        /// </returns>
        public bool GetChunkSizeForVariable(Variable variable, out int[] chunkSizes)
        {
            int isCunked = 1;
            var chunkSizesA = new int[variable.Dims.Count];
            NetCDF4Wrapper.nc_inq_var_chunking(Ncid, variable.VarId, ref isCunked, chunkSizesA);
            if (isCunked == 1)
            {
                chunkSizes = new int[0];
                return false;
            }

            chunkSizes = chunkSizesA;
            return true;
        }

        /// <summary>
        /// Reads the value for a specified variable.
        /// </summary>
        /// <param name="variable">The variable to get the value for.</param>
        /// <returns>0 if OK, otherwise - an error code.</returns>
        /// <remarks>To instead any value to the specified variable, please, use the method <see cref="SetVariableValue"/>.</remarks>
        public int GetValueForVariable(Variable variable)
        {
            int length = 1;
            if (variable.Dims.Count == 1 && variable.Dims[0].IsUnlimited)
            {
                int dimLen = 0;
                length = this.GetStart0(variable.VarId);
                Res = _cdf4 ? NetCDF4Wrapper.nc_inq_dimlen(Ncid, variable.Dims[0].DimId, ref dimLen) : NetCDF3Wrapper.nc_inq_dimlen(Ncid, variable.Dims[0].DimId, ref dimLen);
                length = Math.Max(length, dimLen);
            }
            else
            {
                foreach (Dimension d in variable.Dims)
                {
                    if (d.IsUnlimited)
                    {
                        int tmpLen = 1;
                        Res = _cdf4 ? NetCDF4Wrapper.nc_inq_dimlen(Ncid, d.DimId, ref tmpLen) : NetCDF3Wrapper.nc_inq_dimlen(Ncid, d.DimId, ref tmpLen);
                        length *= tmpLen;
                    }
                    else
                    {
                        length *= d.Length;
                    }
                }
            }

            switch ((Nc3Type)variable.Type)
            {
                case Nc3Type.NC_BYTE:
                    var tmpbyte = new byte[length];
                    Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_uchar(Ncid, variable.VarId, tmpbyte) : NetCDF3Wrapper.nc_get_var_uchar(Ncid, variable.VarId, tmpbyte);
                    variable.SetValue(tmpbyte);
                    break;
                case Nc3Type.NC_CHAR:
                    var tmpstr = new StringBuilder(length);
                    Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_text(Ncid, variable.VarId, tmpstr) : NetCDF3Wrapper.nc_get_var_text(Ncid, variable.VarId, tmpstr);
                    var tmpchar = new char[tmpstr.Length];
                    tmpstr.CopyTo(0, tmpchar, 0, tmpstr.Length);
                    variable.SetValue(tmpchar);
                    break;
                case Nc3Type.NC_DOUBLE:
                    var tmpdouble = new double[length];
                    Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_double(Ncid, variable.VarId, tmpdouble) : NetCDF3Wrapper.nc_get_var_double(Ncid, variable.VarId, tmpdouble);
                    variable.SetValue(tmpdouble);
                    break;
                case Nc3Type.NC_INT:
                    var tmpint = new int[length];
                    Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_int(Ncid, variable.VarId, tmpint) : NetCDF3Wrapper.nc_get_var_int(Ncid, variable.VarId, tmpint);
                    variable.SetValue(tmpint);
                    break;
                case Nc3Type.NC_FLOAT:
                    var tmpfloat = new float[length];
                    Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_float(Ncid, variable.VarId, tmpfloat) : NetCDF3Wrapper.nc_get_var_float(Ncid, variable.VarId, tmpfloat);
                    variable.SetValue(tmpfloat);
                    break;
                case Nc3Type.NC_SHORT:
                    var tmpshort = new short[length];
                    Res = _cdf4 ? NetCDF4Wrapper.nc_get_var_short(Ncid, variable.VarId, tmpshort) : NetCDF3Wrapper.nc_get_var_short(Ncid, variable.VarId, tmpshort);
                    variable.SetValue(tmpshort);
                    break;
            }

            return Res;
        }

        /// <summary>
        /// Appends a data to the unlimited variable in currently opened nc file.
        /// </summary>
        /// <param name="var">The variable to which the data must be appended.</param>
        /// <param name="val">The data to append.</param>
        /// <returns><c>true</c> if OK, otherwise - <c>false</c>.</returns>
        public bool AppendData(Variable var, object val)
        {
            if (var == null || var.Dims.Count != 1 || !var.Dims[0].IsUnlimited)
            {
                return false;
            }

            return WriteToEnd(var.Type, var.VarId, val) == 0;
        }

        /// <summary>
        /// Appends a data to the unlimited variable in currently opened nc file.
        /// </summary>
        /// <param name="varName">The variable name to which the data must be appended.</param>
        /// <param name="val">The data to append.</param>
        /// <returns><c>true</c> if OK, otherwise - <c>false</c>.</returns>
        public bool AppendData(string varName, object val)
        {
            return AppendData(this.Variables.GetVariable(varName), val);
        }

        internal int GetStart0(int varId)
        {
            var position = new int[1];
            Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_int(Ncid, varId, LastPosition, position) : NetCDF3Wrapper.nc_get_att_int(Ncid, varId, LastPosition, position);
            if (Res != 0)
            {
                Res = _cdf4 ? NetCDF4Wrapper.nc_put_att_int(Ncid, varId, LastPosition, 4, 1, new int[1]) : NetCDF3Wrapper.nc_put_att_int(Ncid, varId, LastPosition, 4, 1, new int[1]);
                return 0;
            }

            return position[0];
        }

        internal int UpdateStart0(int varId, int pos)
        {
            Res = _cdf4 ? NetCDF4Wrapper.nc_put_att_int(Ncid, varId, LastPosition, 4, 1, new[] { pos }) : NetCDF3Wrapper.nc_put_att_int(Ncid, varId, LastPosition, 4, 1, new[] { pos });
            return Res;
        }

        /// <summary>
        /// Writes the data to the end of the variable in the currently opened nc file.
        /// </summary>
        /// <param name="varType">Type of the variable.</param>
        /// <param name="varId">Id of the variable in the file.</param>
        /// <param name="value">The data to write to the end of variable.</param>
        /// <returns>0 if OK, -1 for an unknown variable type, otherwise - the error code.</returns>
        public int WriteToEnd(int varType, int varId, object value)
        {
            int start = this.GetStart0(varId);
            var dStart = new[] { start };
            var dCount = new int[1];
            switch ((Nc3Type)varType)
            {
                case Nc3Type.NC_BYTE:
                    var bv = (byte[])value;
                    dCount[0] = bv.Length;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_uchar(Ncid, varId, dStart, dCount, bv) : NetCDF3Wrapper.nc_put_vara_uchar(Ncid, varId, dStart, dCount, bv);
                    break;
                case Nc3Type.NC_CHAR:
                    var cv = (char[])value;
                    dCount[0] = cv.Length;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_text(Ncid, varId, dStart, dCount, new string(cv)) : NetCDF3Wrapper.nc_put_vara_text(Ncid, varId, dStart, dCount, new string(cv));
                    break;
                case Nc3Type.NC_DOUBLE:
                    var dv = (double[])value;
                    dCount[0] = dv.Length;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_double(Ncid, varId, dStart, dCount, dv) : NetCDF3Wrapper.nc_put_vara_double(Ncid, varId, dStart, dCount, dv);
                    break;
                case Nc3Type.NC_INT:
                    var iv = (int[])value;
                    dCount[0] = iv.Length;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_int(Ncid, varId, dStart, dCount, iv) : NetCDF3Wrapper.nc_put_vara_int(Ncid, varId, dStart, dCount, iv);
                    break;
                case Nc3Type.NC_FLOAT:
                    var fv = (float[])value;
                    dCount[0] = fv.Length;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_float(Ncid, varId, dStart, dCount, fv) : NetCDF3Wrapper.nc_put_vara_float(Ncid, varId, dStart, dCount, fv);
                    break;
                case Nc3Type.NC_SHORT:
                    var sv = (short[])value;
                    dCount[0] = sv.Length;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_short(Ncid, varId, dStart, dCount, sv) : NetCDF3Wrapper.nc_put_vara_short(Ncid, varId, dStart, dCount, sv);
                    break;
                default:
                    return -1;
            }

            if (Res == 0)
            {
                this.UpdateStart0(varId, start + dCount[0]);
            }

            return Res;
        }

        /// <summary>
        /// Writes the data to the end of the variable in the currently opened nc file.
        /// </summary>
        /// <param name="varType">Type of the variable.</param>
        /// <param name="varId">Id of the variable in the file.</param>
        /// <param name="value">The data to write to the end of variable.</param>
        /// <param name="pointCount">The point count to write.</param>
        /// <returns>The error code of the write operation, or -1 for an unknown variable type.</returns>
        public int WriteToEnd(int varType, int varId, object value, int pointCount)
        {
            int start = this.GetStart0(varId);
            var dStart = new[] { start };
            var dCount = new[] { pointCount };
            switch ((Nc3Type)varType)
            {
                case Nc3Type.NC_BYTE:
                    var bv = (byte[])value;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_uchar(Ncid, varId, dStart, dCount, bv) : NetCDF3Wrapper.nc_put_vara_uchar(Ncid, varId, dStart, dCount, bv);
                    break;
                case Nc3Type.NC_CHAR:
                    var cv = (char[])value;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_text(Ncid, varId, dStart, dCount, new string(cv)) : NetCDF3Wrapper.nc_put_vara_text(Ncid, varId, dStart, dCount, new string(cv));
                    break;
                case Nc3Type.NC_DOUBLE:
                    var dv = (double[])value;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_double(Ncid, varId, dStart, dCount, dv) : NetCDF3Wrapper.nc_put_vara_double(Ncid, varId, dStart, dCount, dv);
                    break;
                case Nc3Type.NC_INT:
                    var iv = (int[])value;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_int(Ncid, varId, dStart, dCount, iv) : NetCDF3Wrapper.nc_put_vara_int(Ncid, varId, dStart, dCount, iv);
                    break;
                case Nc3Type.NC_FLOAT:
                    var fv = (float[])value;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_float(Ncid, varId, dStart, dCount, fv) : NetCDF3Wrapper.nc_put_vara_float(Ncid, varId, dStart, dCount, fv);
                    break;
                case Nc3Type.NC_SHORT:
                    var sv = (short[])value;
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_vara_short(Ncid, varId, dStart, dCount, sv) : NetCDF3Wrapper.nc_put_vara_short(Ncid, varId, dStart, dCount, sv);
                    break;
                default:
                    return -1;
            }

            if (Res == 0)
            {
                this.UpdateStart0(varId, start + pointCount);
            }

            return Res;
        }

        /// <summary>
        /// Sets the variables definition and attributes.
        /// </summary>
        /// <param name="vc">The variable collection.</param>
        /// <param name="addLastPositionPointer">if set to <c>true</c> - adds the attribute
        /// to the vars, that indicates the last position of data written, for one-dim. unlimitd. variables only.</param>
        private void SetVariablesStructureAndAttributes(VariableCollection vc, bool addLastPositionPointer = true)
        {
            for (int i = 0; i < vc.Count; i++)
            {
                this.SetVariableDescriptionAndAttributes(vc[i], addLastPositionPointer);
            }
        }

        /// <summary>
        /// Sets the variable description with id and attributes to the opened nc file.
        /// </summary>
        /// <param name="variable">The variable to set.</param>
        /// <param name="addLastPositionPointer">if set to <c>true</c> - adds the attribute
        /// to the vars, that indicates the last position of data written, for one-dim. unlimitd. variables only.</param>
        protected virtual void SetVariableDescriptionAndAttributes(Variable variable, bool addLastPositionPointer = true)
        {
            int varid = 0;
            var dimIds = new int[variable.Dims.Count];
            for (int i = 0; i < variable.Dims.Count; i++)
            {
                dimIds[i] = variable.Dims[i].DimId;
            }

            Res = _cdf4 ? NetCDF4Wrapper.nc_def_var(Ncid, variable.Name, variable.Type, variable.Dims.Count, dimIds, ref varid) : NetCDF3Wrapper.nc_def_var(Ncid, variable.Name, variable.Type, variable.Dims.Count, dimIds, ref varid);
            if (Res != 0)
            {
                return;
            }

            variable.VarId = varid;
            for (int i = 0; i < variable.AttrCollection.Count; i++)
            {
                variable.AttrCollection[i].VarId = varid;
            }

            if (addLastPositionPointer && variable.Dims.Count == 1 && variable.Dims[0].IsUnlimited)
            {
                variable.AttrCollection.AddIntAttribute(LastPosition, varid, 1, new int[1]);
            }

            if (Res == 0)
            {
                SetAttributes(variable.AttrCollection);
            }
        }

        /// <summary>
        /// Sets the attribute to the nc file.
        /// </summary>
        /// <param name="attr">The attribute.</param>
        private void SetAttribute(Attr attr)
        {
            if (attr == null)
            {
                return;
            }

            switch ((Nc3Type)attr.Type)
            {
                case Nc3Type.NC_BYTE:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_att_uchar(Ncid, attr.VarId, attr.Name, attr.Type, attr.Length, (byte[])attr.Value) : NetCDF3Wrapper.nc_put_att_uchar(Ncid, attr.VarId, attr.Name, attr.Type, attr.Length, (byte[])attr.Value);
                    break;
                case Nc3Type.NC_CHAR:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_att_text(Ncid, attr.VarId, attr.Name, attr.Length, new string((char[])attr.Value)) : NetCDF3Wrapper.nc_put_att_text(Ncid, attr.VarId, attr.Name, attr.Length, new string((char[])attr.Value));
                    break;
                case Nc3Type.NC_DOUBLE:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_att_double(Ncid, attr.VarId, attr.Name, attr.Type, attr.Length, (double[])attr.Value) : NetCDF3Wrapper.nc_put_att_double(Ncid, attr.VarId, attr.Name, attr.Type, attr.Length, (double[])attr.Value);
                    break;
                case Nc3Type.NC_INT:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_att_int(Ncid, attr.VarId, attr.Name, attr.Type, attr.Length, (int[])attr.Value) : NetCDF3Wrapper.nc_put_att_int(Ncid, attr.VarId, attr.Name, attr.Type, attr.Length, (int[])attr.Value);
                    break;
                case Nc3Type.NC_FLOAT:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_att_float(Ncid, attr.VarId, attr.Name, attr.Type, attr.Length, (float[])attr.Value) : NetCDF3Wrapper.nc_put_att_float(Ncid, attr.VarId, attr.Name, attr.Type, attr.Length, (float[])attr.Value);
                    break;
                case Nc3Type.NC_SHORT:
                    Res = _cdf4 ? NetCDF4Wrapper.nc_put_att_short(Ncid, attr.VarId, attr.Name, attr.Type, attr.Length, (short[])attr.Value) : NetCDF3Wrapper.nc_put_att_short(Ncid, attr.VarId, attr.Name, attr.Type, attr.Length, (short[])attr.Value);
                    break;
            }
        }

        /// <summary>
        /// Gets the attributes collection.
        /// </summary>
        /// <returns>A collection of global attributes.</returns>
        public AttrCollection GetGlobalAttributes()
        {
            var name = new StringBuilder(_cdf4 ? 256 : 128);
            int xType = 0;
            int k = 0;

            Res = _cdf4 ? NetCDF4Wrapper.nc_inq_natts(Ncid, ref _natts) : NetCDF3Wrapper.nc_inq_natts(Ncid, ref _natts);
            var gaCollection = new AttrCollection();
            for (int i = 0; i < _natts; i++)
            {
                Res = _cdf4 ? NetCDF4Wrapper.nc_inq_attname(Ncid, -1, i, name) : NetCDF3Wrapper.nc_inq_attname(Ncid, -1, i, name);
                Res = _cdf4 ? NetCDF4Wrapper.nc_inq_att(Ncid, -1, name.ToString(), ref xType, ref k) : NetCDF3Wrapper.nc_inq_att(Ncid, -1, name.ToString(), ref xType, ref k);

                switch ((Nc3Type)xType)
                {
                    case Nc3Type.NC_CHAR:
                        var s = new StringBuilder(k);
                        if (_cdf4)
                        {
                            Res = NetCDF4Wrapper.nc_get_att_text(Ncid, -1, name.ToString(), s);
                            var buf = new char[s.Length];
                            s.CopyTo(0, buf, 0, s.Length);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf, xType);
                        }
                        else
                        {
                            Res = NetCDF3Wrapper.nc_get_att_text(Ncid, -1, name.ToString(), s);
                            var buf2 = new char[s.Length];
                            s.CopyTo(0, buf2, 0, s.Length);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf2, xType);
                        }

                        break;
                    case Nc3Type.NC_BYTE:
                        var buf3 = new byte[k];
                        if (_cdf4)
                        {
                            Res = NetCDF4Wrapper.nc_get_att_uchar(Ncid, -1, name.ToString(), buf3);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf3, xType);
                        }
                        else
                        {
                            Res = NetCDF3Wrapper.nc_get_att_uchar(Ncid, -1, name.ToString(), buf3);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf3, xType);
                        }

                        break;
                    case Nc3Type.NC_INT:
                        var buf4 = new int[k];
                        if (_cdf4)
                        {
                            Res = NetCDF4Wrapper.nc_get_att_int(Ncid, -1, name.ToString(), buf4);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf4, xType);
                        }
                        else
                        {
                            Res = NetCDF3Wrapper.nc_get_att_int(Ncid, -1, name.ToString(), buf4);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf4, xType);
                        }

                        break;
                    case Nc3Type.NC_SHORT:
                        var buf5 = new short[k];
                        if (_cdf4)
                        {
                            Res = NetCDF4Wrapper.nc_get_att_short(Ncid, -1, name.ToString(), buf5);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf5, xType);
                        }
                        else
                        {
                            Res = NetCDF3Wrapper.nc_get_att_short(Ncid, -1, name.ToString(), buf5);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf5, xType);
                        }

                        break;
                    case Nc3Type.NC_FLOAT:
                        var buf6 = new float[k];
                        if (_cdf4)
                        {
                            Res = NetCDF4Wrapper.nc_get_att_float(Ncid, -1, name.ToString(), buf6);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf6, xType);
                        }
                        else
                        {
                            Res = NetCDF3Wrapper.nc_get_att_float(Ncid, -1, name.ToString(), buf6);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf6, xType);
                        }

                        break;
                    case Nc3Type.NC_DOUBLE:
                        var buf7 = new double[k];
                        if (_cdf4)
                        {
                            Res = NetCDF4Wrapper.nc_get_att_double(Ncid, -1, name.ToString(), buf7);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf7, xType);
                        }
                        else
                        {
                            Res = NetCDF3Wrapper.nc_get_att_double(Ncid, -1, name.ToString(), buf7);
                            gaCollection.AddAttribute(name.ToString(), k, -1, buf7, xType);
                        }

                        break;
                }
            }

            return gaCollection;
        }

        /// <summary>
        /// Sets the attributes to the current nc file.
        /// </summary>
        /// <param name="ac">The attributes.</param>
        public void SetAttributes(AttrCollection ac)
        {
            for (int i = 0; i < ac.Count; i++)
            {
                SetAttribute(ac[i]);
            }
        }

        /// <summary>
        /// Reads the attributes of a specified variable.
        /// </summary>
        /// <param name="variable">The variable to read attributes of.</param>
        /// <returns>0 if OK, otherwise - error code.</returns>
        public int GetAttributesForVariable(Variable variable)
        {
            var name = new StringBuilder();
            var attrname = new StringBuilder();
            int xType = 0;
            int k = 0;
            int ndimsP = 0;
            int natts = 0;
            int varid = variable.VarId;
            var dim = new int[1024];
            Res = _cdf4 ? NetCDF4Wrapper.nc_inq_var(Ncid, varid, name, ref xType, ref ndimsP, dim, ref natts) : NetCDF3Wrapper.nc_inq_var(Ncid, varid, name, ref xType, ref ndimsP, dim, ref natts);
            var currentAttrCollection = new AttrCollection();
            for (int attnum = 0; attnum < natts; attnum++)
            {
                Res = _cdf4 ? NetCDF4Wrapper.nc_inq_attname(Ncid, varid, attnum, attrname) : NetCDF3Wrapper.nc_inq_attname(Ncid, varid, attnum, attrname);
                Res = _cdf4 ? NetCDF4Wrapper.nc_inq_att(Ncid, varid, attrname.ToString(), ref xType, ref k) : NetCDF3Wrapper.nc_inq_att(Ncid, varid, attrname.ToString(), ref xType, ref k);
                switch ((Nc3Type)xType)
                {
                    case Nc3Type.NC_CHAR:
                        var s = new StringBuilder(k);
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_text(Ncid, varid, attrname.ToString(), s) : NetCDF3Wrapper.nc_get_att_text(Ncid, varid, attrname.ToString(), s);
                        var charBuffer = new char[s.Length];
                        s.CopyTo(0, charBuffer, 0, s.Length);
                        currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, charBuffer, xType);
                        break;
                    case Nc3Type.NC_BYTE:
                        var byteBuffer = new byte[k];
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_uchar(Ncid, varid, attrname.ToString(), byteBuffer) : NetCDF3Wrapper.nc_get_att_uchar(Ncid, varid, attrname.ToString(), byteBuffer);
                        currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, byteBuffer, xType);
                        break;
                    case Nc3Type.NC_INT:
                        var intBuffer = new int[k];
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_int(Ncid, varid, attrname.ToString(), intBuffer) : NetCDF3Wrapper.nc_get_att_int(Ncid, varid, attrname.ToString(), intBuffer);
                        currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, intBuffer, xType);
                        break;
                    case Nc3Type.NC_SHORT:
                        var shortBuffer = new short[k];
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_short(Ncid, varid, attrname.ToString(), shortBuffer) : NetCDF3Wrapper.nc_get_att_short(Ncid, varid, attrname.ToString(), shortBuffer);
                        currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, shortBuffer, xType);
                        break;
                    case Nc3Type.NC_FLOAT:
                        var floatBuffer = new float[k];
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_float(Ncid, varid, attrname.ToString(), floatBuffer) : NetCDF3Wrapper.nc_get_att_float(Ncid, varid, attrname.ToString(), floatBuffer);
                        currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, floatBuffer, xType);
                        break;
                    case Nc3Type.NC_DOUBLE:
                        var doubleBuffer = new double[k];
                        Res = _cdf4 ? NetCDF4Wrapper.nc_get_att_double(Ncid, varid, attrname.ToString(), doubleBuffer) : NetCDF3Wrapper.nc_get_att_double(Ncid, varid, attrname.ToString(), doubleBuffer);
                        currentAttrCollection.AddAttribute(attrname.ToString(), k, varid, doubleBuffer, xType);
                        break;
                }
            }

            variable.AttrCollection = currentAttrCollection;

            return Res;
        }
    }
}
