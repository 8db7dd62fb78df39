using System;

namespace JetBrains.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Access | Assign | InstantiatedWithFixedConstructorSignature (1 + 2 + 4).
        /// InstantiatedNoFixedConstructorSignature is not included.
        /// </summary>
        Default = 7,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = 1,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// Itself | Members (1 + 2).
        /// </summary>
        WithMembers = 3
    }

    /// <summary>
    /// Marks a symbol that is used without a visible reference (by the engine, by reflection),
    /// so that inspections don't report it as unused.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
