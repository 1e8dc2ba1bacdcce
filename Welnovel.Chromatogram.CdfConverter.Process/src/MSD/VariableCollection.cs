/*
 * Keeps a file's NetCDF variables both in insertion order and by name. The Add methods build a
 * Variable with a NetCDF type code, append it to the list and point the name entry at it. A
 * repeated name keeps both variables in the list, but lookup by name returns the newest one.
 * String variables get a second dimension chosen by FindSuitableStringDim from the dimension
 * collection's StringNumbers.
 */
using System.Collections;
using System.Collections.Generic;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    // Netcdf中变量的集合
    [System.Serializable]
    public class VariableCollection
    {
        /// <summary>
        ///     变量集合
        /// </summary>
        private readonly List<Variable> _varList = new List<Variable>();
        /// <summary>
        ///     变量表
        /// </summary>
        private readonly Hashtable _varTab = new Hashtable();

        /// <summary>
        /// An index outside 0 to Count-1 gives null instead of throwing.
        /// </summary>
        public Variable this[int x]
        {
            get
            {
                return x >= 0 && x < _varList.Count ? _varList[x] : null;
            }
        }

        public Variable this[string name]
        {
            get
            {
                // Lookups go through the Hashtable, so a missing name gives null, and names are
                // matched case-sensitively.
                return GetVariable(name);
            }
        }

        // 读取数据集成员的个数
        public decimal Count
        {
            get
            {
                return _varList.Count;
            }
        }

        // Construction
        public VariableCollection()
        {
            _varList = new List<Variable>();
        }

        // 向一个数据集合添加一个数据集对象
        internal Variable AddVariable(string name, int type, List<Dimension> dims, System.Array arVal,int id, AttrCollection attrCollection=null)
        {
            // The variable is created with the given id and then given its value through SetValue,
            // which also fills ArrayValue.
            var ARVar = new Variable(name, type, dims, id, attrCollection);
            _varList.Add(ARVar);
            ARVar.SetValue(arVal);
            // Removing the old entry before Add avoids Hashtable's duplicate-key exception; the
            // older variable stays in the list.
            if (_varTab.ContainsKey(name)) _varTab.Remove(name);
            _varTab.Add(name, ARVar);
            return ARVar;
        }

        internal Variable AddVariable(string name, int type, List<Dimension> dims, System.Array arVal, AttrCollection attrCollection = null)
        {
            // Variables added without an id get -1.
            return AddVariable(name, type, dims, arVal, -1, attrCollection);
        }

        /// <summary>
        ///     添加字符变量
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dim">变量的第1维</param>
        /// <param name="value"></param>
        /// <param name="attrCollection">属性集合</param>
        /// <returns></returns>
        public Variable AddStringVariable(string name, Dimension dim, string value = "",AttrCollection attrCollection=null)
        {
            // value.Length sizes the string dimension, so a null value throws before any dimension
            // is searched.
            var len = value.Length;
            return AddStringVariable(name, dim, len, value, attrCollection);
        }

        /// <summary>
        ///     查找合适的字符串维度
        /// </summary>
        /// <param name="len"></param>
        /// <param name="stringFinders"></param>
        /// <returns></returns>
        static int FindSuitableStringDim(int len, IEnumerable<Helpers.StringFinder> stringFinders)
        {
            // This returns the first finder, in the order given, whose length fits, not the
            // shortest one. With lengths 32, 8 and 64 and len 10, the index paired with 32 is
            // returned.
            foreach (var stringFinder in stringFinders)
            {
                if (stringFinder.Len >= len)
                {
                    return stringFinder.NumberInDimList;
                }
            }
            return -1;
        }

        /// <summary>
        ///     添加字符变量
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dim">变量的第1维</param>
        /// <param name="len"></param>
        /// <param name="value"></param>
        /// <param name="attrCollection">属性集合</param>
        /// <returns></returns>
        public Variable AddStringVariable(string name, Dimension dim,int len, string value = "", AttrCollection attrCollection = null)
        {
            //重新调整预定义的字符串数据维度，维度是2个
            var strDimIndex = FindSuitableStringDim(len, dim.DimCol.StringNumbers);
            if (strDimIndex < 0) throw new System.ArgumentOutOfRangeException("len");
            // The first dimension is the one passed in, and the second is the fitting
            // string-length dimension taken from the same dimension collection.
            var dims = new List<Dimension>(2) { dim, dim.DimCol[strDimIndex] };

            //假设是2维的数据
            var ARVar = new Variable(name, NcFileDef.NumberTypes.NC_CHAR, dims, value.ToCharArray(), attrCollection);
            // The variable uses NC_CHAR with the record dimension plus a string-length dimension.
            // When FindSuitableStringDim returns -1, an ArgumentOutOfRangeException is thrown.
            _varList.Add(ARVar);
            // As in AddVariable, the name entry is replaced while the list keeps any earlier
            // variable.
            if (_varTab.ContainsKey(name)) _varTab.Remove(name);
            _varTab.Add(name, ARVar);
            return ARVar;
        }

        /// <summary>
        ///     添加整型变量
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dims"></param>
        /// <param name="arVal"></param>
        /// <param name="attrCollection"></param>
        /// <returns></returns>
        public Variable AddIntVariable(string name, List<Dimension> dims, int[] arVal, int id, AttrCollection attrCollection = null)
        {
            // NC_INT is the type code; the id is stored as VarId.
            return AddVariable(name, NcFileDef.NumberTypes.NC_INT, dims, arVal, id, attrCollection);
        }

        public Variable AddIntVariable(string name, List<Dimension> dims, int[] arVal, AttrCollection attrCollection = null)
        {
            // This overload forwards with id -1.
            return AddVariable(name, NcFileDef.NumberTypes.NC_INT, dims, arVal, attrCollection);
        }

        /// <summary>
        ///     添加双精浮点变量
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dims"></param>
        /// <param name="arVal"></param>
        /// <param name="attrCollection"></param>
        /// <returns></returns>
        public Variable AddDoubleVariable(string name, List<Dimension> dims, double[] arVal, int id, AttrCollection attrCollection = null)
        {
            // NC_DOUBLE is the type code for double arrays.
            return AddVariable(name, NcFileDef.NumberTypes.NC_DOUBLE, dims, arVal, id, attrCollection);
        }

        public Variable AddDoubleVariable(string name, List<Dimension> dims, double[] arVal, AttrCollection attrCollection = null)
        {
            return AddVariable(name, NcFileDef.NumberTypes.NC_DOUBLE, dims, arVal, attrCollection);
        }

        /// <summary>
        ///     添加单精浮点变量
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dims"></param>
        /// <param name="arVal"></param>
        /// <param name="attrCollection"></param>
        /// <returns></returns>
        public Variable AddFloatVariable(string name, List<Dimension> dims, float[] arVal, int id, AttrCollection attrCollection = null)
        {
            // NC_FLOAT is the type code for float arrays.
            return AddVariable(name, NcFileDef.NumberTypes.NC_FLOAT, dims, arVal, id, attrCollection);
        }

        public Variable AddFloatVariable(string name, List<Dimension> dims, float[] arVal, AttrCollection attrCollection = null)
        {
            return AddVariable(name, NcFileDef.NumberTypes.NC_FLOAT, dims, arVal, attrCollection);
        }

        /// <summary>
        ///     添加短整型变量
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dims"></param>
        /// <param name="arVal"></param>
        /// <param name="attrCollection"></param>
        /// <returns></returns>
        public Variable AddShortVariable(string name, List<Dimension> dims, short[] arVal, int id, AttrCollection attrCollection = null)
        {
            // NC_SHORT is the type code for short arrays.
            return AddVariable(name, NcFileDef.NumberTypes.NC_SHORT, dims, arVal, id, attrCollection);
        }

        public Variable AddShortVariable(string name, List<Dimension> dims, short[] arVal, AttrCollection attrCollection = null)
        {
            return AddVariable(name, NcFileDef.NumberTypes.NC_SHORT, dims, arVal, attrCollection);
        }

        public Variable AddByteVariable(string name, List<Dimension> dims, byte[] arVal, int id, AttrCollection attrCollection = null)
        {
            // NC_BYTE is the type code for byte arrays.
            return AddVariable(name, NcFileDef.NumberTypes.NC_BYTE, dims, arVal, id, attrCollection);
        }

        public Variable AddByteVariable(string name, List<Dimension> dims, byte[] arVal, AttrCollection attrCollection = null)
        {
            return AddVariable(name, NcFileDef.NumberTypes.NC_BYTE, dims, arVal, attrCollection);
        }

        public Variable GetVariable(string name)
        {
            // The stored object is cast back to Variable; an unknown name returns null.
            return _varTab.ContainsKey(name) ? (Variable)_varTab[name] : null;
        }
    }
}
