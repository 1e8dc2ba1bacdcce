using System;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    /// <summary>
    /// 参数属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterAttribute : Attribute
    {
        /// <summary>
        /// Display name for a parameter; the subclasses below only mark its category.
        /// </summary>
        public string  Alias { get; set; }
    }

    /// <summary>
    /// 测量参数
    /// </summary>
    public class MeasuredParameterAttribute : ParameterAttribute
    {
        
    }

    /// <summary>
    /// 设定参数
    /// </summary>
    public class AssignedParameterAttribute : ParameterAttribute
    {
        
    }

    /// <summary>
    /// 控制参数
    /// </summary>
    public class ControlledParameterAttribute : ParameterAttribute
    {
        
    }

    /// <summary>
    /// 报警参数
    /// </summary>
    public class WarningParameterAttribute : ParameterAttribute
    {
        
    }


    /// <summary>
    /// 信息参数
    /// </summary>
    public class InfoParameterAttribute : ParameterAttribute
    {
    }

    /// <summary>
    /// 不显示参数
    /// </summary>
    public class IgnoreParameterAttribute : ParameterAttribute
    {
    }

    /// <summary>
    /// 绑定参数
    /// </summary>
    public class AllowableParameterAttribute : ParameterAttribute
    {
    }
}
