using System;


namespace LiquidAutosampler.Annotations
{

    /// <summary>
    /// Kind of an asserted condition.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary> Condition is expected to be true. </summary>
        IS_TRUE = 0,
        /// <summary> Condition is expected to be false. </summary>
        IS_FALSE = 1,
        /// <summary> Value is expected to be null. </summary>
        IS_NULL = 2,
        /// <summary> Value is expected to be not null. </summary>
        IS_NOT_NULL = 3,
    }

    /// <summary>
    /// Flags enum: values are bits and can be combined with bitwise OR.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default combines Access, Assign and InstantiatedWithFixedConstructorSignature, giving
        /// the value 7.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary> Only entity marked with attribute considered used. </summary>
        Access = 1,
        /// <summary> Indicates implicit assignment to a member. </summary>
        Assign = 2,
        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        ///  That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary> Indicates implicit instantiation of a type. </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

    /// <summary>
    /// UpdatedContent includes ModifyExistingContent, so its value is 6 and a check for bit 2
    /// matches both.
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>Method does not use or modifies content of the collection.</summary>
        None = 0,
        /// <summary>Method only reads content of the collection but does not modify it.</summary>
        Read = 1,
        /// <summary>Method can change content of the collection but does not add new elements.</summary>
        ModifyExistingContent = 2,
        /// <summary>Method can add new elements to the collection.</summary>
        UpdatedContent = ModifyExistingContent | 4
    }

    /// <summary>
    /// WithMembers is Itself | Members, which equals 3.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary> Entity marked with attribute is considered used. </summary>
        Default = Itself,
        /// <summary>
        /// Itself is 1, the same value as Default, so the two cannot be told apart at runtime.
        /// </summary>
        Itself = 1,
        /// <summary> Members of entity marked with attribute are considered used. </summary>
        Members = 2,
        /// <summary> Entity marked with attribute and all its members considered used. </summary>
        WithMembers = Itself | Members
    }
}
