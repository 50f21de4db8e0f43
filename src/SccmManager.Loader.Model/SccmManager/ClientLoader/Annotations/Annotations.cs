using System;

namespace SccmManager.ClientLoader.Annotations
{
    /// <summary>
    /// Specifies assertion type. If the assertion method argument satisifes the condition, then the
    /// execution continues. Otherwise, execution is assumed to be halted
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>Indicates that marked parameter should be evaluated to true</summary>
        IS_TRUE = 0,

        /// <summary>Indicates that marked parameter should be evaluated to false</summary>
        IS_FALSE = 1,

        /// <summary>Indicates that marked parameter should be evaluated to null value</summary>
        IS_NULL = 2,

        /// <summary>Indicates that marked parameter should be evaluated to not null value</summary>
        IS_NOT_NULL = 3
    }

    /// <summary>
    /// Indicates how method invocation affects content of the collection
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>Method does not use or modify content of the collection</summary>
        None = 0x00,

        /// <summary>Method only reads content of the collection</summary>
        Read = 0x01,

        /// <summary>Method can change content of the collection but does not add new elements</summary>
        ModifyExistingContent = 0x02,

        /// <summary>Method can add new elements to the collection</summary>
        UpdatedContent = 0x06
    }

    /// <summary>
    /// Specify what is considered to be used implicitly
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Combines Access, Assign and InstantiatedWithFixedConstructorSignature, so its value is
        /// 0x01 | 0x02 | 0x04 = 0x07. It may reference later members because enum initializers are
        /// resolved by value, not by declaration order.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>Only entity marked with attribute considered used</summary>
        Access = 0x01,

        /// <summary>Indicates implicit assignment to a member</summary>
        Assign = 0x02,

        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        /// That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 0x04,

        /// <summary>
        /// Indicates implicit instantiation of a type
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 0x08,
    }

    /// <summary>
    /// Specify what is considered to be used implicitly
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default is an alias with the same value as Itself (0x01), so testing a value against
        /// Default cannot tell the two apart.
        /// </summary>
        Default = Itself,
        /// <summary>
        /// Only the entity marked with the attribute is considered used, not its members.
        /// </summary>
        Itself = 0x01,

        /// <summary>Members of entity marked with attribute are considered used</summary>
        Members = 0x02,

        /// <summary>Entity marked with attribute and all its members considered used</summary>
        WithMembers = Itself | Members
    }

    /// <summary>
    /// Indicates that the method is used to notify that some property value changed
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
