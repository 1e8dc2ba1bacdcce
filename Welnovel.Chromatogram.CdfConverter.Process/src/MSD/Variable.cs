/*
 * Holds one NetCDF variable: its name, type code, dimensions, attributes, value and id. It copies
 * the value array into ArrayValue and asks NetCDF4Helper for chunk sizes, attributes and file
 * values. VariableHelper converts a variable's value into typed scalars or arrays with
 * Convert.ChangeType and falls back to a default when the variable or its value is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    //Netcdf变量
    [Serializable]
    public class Variable
    {
        public string Name { get; internal set; }
        public int Type { get; internal set; }
        public List<Dimension> Dims { get; internal set; }
        public AttrCollection AttrCollection { get; internal set; }
        public object Value { get; internal set; }
        public Array ArrayValue { get; internal set; }
        public int VarId { get; internal set; }

        internal InternalVarParams InternalVar { get; set; }

        /// <summary>
        /// Copies the dimension list and wraps a null attribute collection in an empty one before
        /// building its own AttrCollection from it.
        /// </summary>
        internal Variable(string name, int type, IEnumerable<Dimension> dims, int id, AttrCollection attrCollection = null)
        {
            Name = name;
            Type = type;
            Dims = new List<Dimension>(dims);
            if (attrCollection == null)
            {
                attrCollection = new AttrCollection();
            }
            AttrCollection = new AttrCollection(attrCollection);
            VarId = id;
        }
        /// <summary>
        /// This constructor sets no id. The attribute loop tags each entry of the passed collection
        /// with the VarId held at that moment.
        /// </summary>
        internal Variable(string name, int type, IEnumerable<Dimension> dims, Array arVal, AttrCollection attrCollection = null)
        {
            Name = name;
            Type = type;
            Dims = new List<Dimension>(dims);
            if (attrCollection == null)
            {
                attrCollection = new AttrCollection();
            }
            AttrCollection = new AttrCollection(attrCollection);
            for (int i = 0; i < attrCollection.Count; i++)
            {
                attrCollection[i].VarId = VarId;
            }
            Value = arVal;
            if (arVal != null)
            {
                ArrayValue = Array.CreateInstance(arVal.GetType().GetElementType(), arVal.Length);
                Array.Copy(arVal, ArrayValue, arVal.Length);
            }
        }

        /// <summary>
        /// Value keeps the given array, while ArrayValue gets a separate one-dimensional array of
        /// the same element type with the elements copied in. A null array sets Value to null but
        /// leaves ArrayValue as it was.
        /// </summary>
        public void SetValue(Array arVal)
        {
            Value = arVal;
            if (arVal != null)
            {
                ArrayValue = Array.CreateInstance(arVal.GetType().GetElementType(), arVal.Length);
                Array.Copy(arVal, ArrayValue, arVal.Length);
            }
        }

        public void SetRecordParams(InternalVarParams internalVarParams)
        {
            InternalVar = internalVarParams;
        }

        /// <summary>
        /// When the helper reports chunk sizes, each is divided by 2.1 and rounded by
        /// Convert.ToInt32 to the nearest even number on ties, so 100 becomes 48. Otherwise the
        /// array is returned as the helper set it.
        /// </summary>
        public int[] GetRecommendedAppendSize(NetCDF4Helper helper)
        {
            int[] sizes;
            if (helper.GetChunkSizeForVariable(this, out sizes))
            {
                for (int i = 0; i < sizes.Length; i++)
                {
                    sizes[i] = Convert.ToInt32(sizes[i] / 2.1);//与PerkinElemer Helper保持一致为1/2.1
                }
            }
            return sizes;
        }

        public int GetAttributesFromFile(NetCDF4Helper helper)
        {
            return helper.GetAttributesForVariable(this);
        }

        public int GetValueFromFile(NetCDF4Helper helper)
        {
            return helper.GetValueForVariable(this);
        }
    }

    public static class VariableHelper
    {
        /// <summary>
        ///     将变量值转换为特定类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="variable"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T GetValue<T>(this Variable variable, T defaultValue)
        {
            // A null variable or a null value gives defaultValue. Otherwise the value is converted
            // with Convert.ChangeType, which throws when it cannot convert the value.
            if (Equals(variable,null))
            {
                return defaultValue;
            }
            if (Equals(variable.Value,null))
            {
                return defaultValue;
            }
            return (T)Convert.ChangeType(variable.Value, typeof(T));
        }

        /// <summary>
        ///     将变量值转换为特定类型的数组
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="variable"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        /// <summary>
        ///     A missing variable gives an empty array.
        /// </summary>
        public static T[] GetValue<T>(this Variable variable)
        {
            return variable.GetValue(new T[0]);
        }

        public static T[] GetValue<T>(this Variable variable, T[] defaultValue)
        {
            if (Equals(variable,null))
            {
                return defaultValue;
            }
            // A string value also counts as IEnumerable, so it converts character by character.
            // The float array {1.5f, 2.5f} read as int becomes {2, 2}, because ChangeType rounds
            // ties to even.
            var enumerable = variable.Value as System.Collections.IEnumerable;
            if (Equals(enumerable,null))
            {
                return defaultValue;
            }
            return enumerable.OfType<object>().Select(i => (T)Convert.ChangeType(i, typeof(T))).ToArray();
        }
    }
}
