/*
 * Declares marker attributes: DeviceAliasAttribute for classes, and ParameterAttribute with its
 * subclasses for properties, each carrying an optional Alias. The subclasses add no members and
 * differ only by type, so code that reads them tells the categories apart by which attribute class
 * is present.
 */
using System;

namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DeviceAliasAttribute : Attribute
    {
        public string Alias { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterAttribute : Attribute
    {
        public string Alias { get; set; }
    }

    public class MeasuredParameterAttribute : ParameterAttribute
    {
    }

    public class AssignedParameterAttribute : ParameterAttribute
    {
    }

    public class ControlledParameterAttribute : ParameterAttribute
    {
    }

    public class WarningParameterAttribute : ParameterAttribute
    {
    }

    public class InfoParameterAttribute : ParameterAttribute
    {
    }

    public class IgnoreParameterAttribute : ParameterAttribute
    {
    }

    public class AllowableParameterAttribute : ParameterAttribute
    {
    }
}
