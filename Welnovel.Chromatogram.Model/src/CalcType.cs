/*
 * Resolves a calculation type's display name and color from the resource table, keying both
 * lookups by Id with a fixed prefix.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// 计算类型
    /// </summary>
    [Serializable, DataContract]
    public class CalcType
    {
        /// <summary>
        /// 标识
        /// </summary>
        public String Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public String Name
        {
            // Builds the key "CalcTypeName_" plus Id, so Id "X" reads "CalcTypeName_X"; a missing
            // or empty entry falls back to Id itself.
            get { string rv = Properties.Resources.ResourceManager.GetString("CalcTypeName_" + Id); return string.IsNullOrEmpty(rv) ? Id : rv; }
        }

        /// <summary>
        /// 颜色值
        /// </summary>
        public String Color
        {
            // There is no fallback here: ResourceManager.GetString returns null for a missing
            // "CalcTypeColor_" key, so callers must handle a null color.
            get { return Properties.Resources.ResourceManager.GetString("CalcTypeColor_" + Id); }
        }
    }
}
