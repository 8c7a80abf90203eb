using System;

namespace SolneDor.ConfigurationUI.Annotations
{
    /// <summary>
    /// Values are explicit (0 to 3), so the numbers stay the same if the members are reordered.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>
        ///     Indicates that the marked parameter should be evaluated to true.
        /// </summary>
        IS_TRUE = 0,
        /// <summary>
        ///     Indicates that the marked parameter should be evaluated to false.
        /// </summary>
        IS_FALSE = 1,
        /// <summary>
        ///     Indicates that the marked parameter should be evaluated to null value.
        /// </summary>
        IS_NULL = 2,
        /// <summary>
        ///     Indicates that the marked parameter should be evaluated to not null value.
        /// </summary>
        IS_NOT_NULL = 3,
    }


    /// <summary>
    /// Flags: UpdatedContent is 6, so it also contains ModifyExistingContent; test it with HasFlag,
    /// not equality.
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        ///     Indicates that the marked method is assumed to not modifying collection content.
        /// </summary>
        None = 0,
        /// <summary>
        ///     Indicates that the marked method is assumed to read collection content.
        /// </summary>
        Read = 1,
        /// <summary>
        ///     Indicates that the marked method modifies existing collection content
        ///     without adding or removing elements.
        /// </summary>
        ModifyExistingContent = 2,
        /// <summary>
        ///     Indicates that the marked method adds and/or removes elements from collection
        ///     without specifying which elements are modified.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4
    }


    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is 7, the combination of Access, Assign and
        /// InstantiatedWithFixedConstructorSignature; it does not include
        /// InstantiatedNoFixedConstructorSignature (8).
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>
        ///     Indicates implicit access to a member.
        /// </summary>
        Access = 1,
        /// <summary>
        ///     Indicates implicit assignment to a member.
        /// </summary>
        Assign = 2,
        /// <summary>
        ///     Indicates implicit instantiation of a type with fixed constructor signature.
        ///     That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>
        ///     Indicates implicit instantiation of a type.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }


    /// <summary>
    /// Specify what is considered to be used implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default equals Itself (1), so by default members are not included; WithMembers is 3.
        /// </summary>
        Default = Itself,
        Itself = 1,
        /// <summary>
        /// Members of entity marked with attribute are considered used.
        /// </summary>
        Members = 2,
        /// <summary> Entity marked with attribute and all its members are considered used. </summary>
        WithMembers = Itself | Members
    }
}
