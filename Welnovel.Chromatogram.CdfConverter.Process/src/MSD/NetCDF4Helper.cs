/*
 * Creates NetCDF files, in NetCDF-4 format or the classic format, and defines variables in them
 * with optional NetCDF-4 storage settings, reusing the Ncid, Res and Variables state of the
 * NetCDF3 base helper. Create opens the file and clears Variables;
 * SetVariableDescriptionAndAttributes then defines each variable, hands its id to its attributes,
 * applies chunking, fill, compression and checksum settings, and finally writes the attributes.
 * The file format follows Create's argument, while the per-variable settings follow the flag given
 * to the constructor.
 */
using System;
using Welnovel.Chromatogram.CdfConverter.NetCDF4;
using Welnovel.Chromatogram.CdfConverter.Process.NetCDF3;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    /// <summary>
    /// NetCDF4.0(小于 NC_LEN_TOO_BIG 大小的文件）可实施快速压缩方式
    /// </summary>
    [Serializable]
    public class NetCDF4Helper : NetCDF3Helper
    {
        public static int NC_LEN_TOO_BIG = 65536;
        public static int NC_LEN_WAY_TOO_BIG = 1048576;

        /// <summary>
        /// 是否是NET CDF4模式的文档
        /// </summary>
        private readonly bool _netCDF4Mode;

        public bool NetCDF4Mode
        {
            get { return _netCDF4Mode; }
        }

        public NetCDF4Helper(bool netCDF4Mode = true) : base(typeof (NetCDF4Helper))
        {
            _netCDF4Mode = netCDF4Mode;
        }

        public int Create(string newNcFile, bool netCDF4Mode = true)
        {
            //根据文件名创建文件 返回结果
            Res = NetCDF4Wrapper.nc_create(newNcFile, (netCDF4Mode ? NetCDF4Wrapper.NC_NETCDF4 : 0), ref Ncid);
            //一旦文件开启，伪造的变量集合会被重置
            Variables = null;
            return Res;
        }

        protected override void SetVariableDescriptionAndAttributes(Variable variable, bool addLastPositionPointer = true)
        {
            int varId = 0;
            int[] dimids = new int[variable.Dims.Count];
            for (int i = 0; i < variable.Dims.Count; i++)
            {
                dimids[i] = variable.Dims[i].DimId;
            }
            // Dimension ids come from each Dim's DimId, so the dimensions must already be defined
            // in the open file; the status goes to Res.
            Res = NetCDF4Wrapper.nc_def_var(Ncid, variable.Name, variable.Type, variable.Dims.Count, dimids, ref varId);
            if (Res == NetCDF4Wrapper.NC_NOERR)
            {
                variable.VarId = varId;   //定义变量

                //将调用该方法的属性集合中的属性给予变量Id
                for (int p = 0; p < variable.AttrCollection.Count; p++)
                {
                    // Attributes are written against this id later by SetAttributes.
                    variable.AttrCollection[p].VarId = varId;
                }

                #region 如果是NetCDF4模式
                if (_netCDF4Mode && (variable.InternalVar != null))
                {
                    if (variable.InternalVar.IsChunked)
                    {
                        // One chunk size per dimension is taken from ChunkSizes, which must hold
                        // at least as many entries as the variable has dimensions.
                        int[] chunksizes = new int[dimids.Length];
                        for (int i = 0; i < chunksizes.Length; i++)
                        {
                            chunksizes[i] = variable.InternalVar.ChunkSizes[i];
                        }
                        // Storage value 0 selects chunked storage in the NetCDF C library.
                        Res = NetCDF4Wrapper.nc_def_var_chunking(Ncid, varId, 0, chunksizes);
                    }

                    if(variable.InternalVar.IsNoFilled)
                    {
                        // A no_fill value of 1 turns fill off, so no fill value pointer is passed.
                        Res = NetCDF4Wrapper.nc_def_var_fill(Ncid, varId, 1, IntPtr.Zero);
                    }

                    if (variable.InternalVar.IsDeflate)
                    {
                        // The deflate flag is always 1 here; shuffle and level come from
                        // InternalVar.
                        Res = NetCDF4Wrapper.nc_def_var_deflate(Ncid, varId, variable.InternalVar.IsShuffle ? 1 : 0, 1, variable.InternalVar.DeflateLevel);
                    }

                    if (variable.InternalVar.IsCheckSum)
                    {
                        Res = NetCDF4Wrapper.nc_def_var_fletcher32(Ncid, varId, NetCDF4Wrapper.NC_FLETCHER32);
                    }
                }
                #endregion

                // Res holds the status of the last call that ran above.
                if (Res == NetCDF4Wrapper.NC_NOERR)  //如果成功定义变量 
                {
                    // Only one-dimensional variables on an unlimited dimension get the
                    // LastPosition integer attribute, starting at a single zero.
                    if (addLastPositionPointer && ((variable.Dims.Count == 1) && (variable.Dims[0].IsUnlimited)))
                    {
                        //添加前一次写出位置标识属性
                        variable.AttrCollection.AddIntAttribute(NetCDF3Helper.LastPosition, varId, 1, new int[1]);
                    }
                    //设置属性
                    SetAttributes(variable.AttrCollection);
                }
            }
        }
    }
}
