/*
 * Two flag enums that can be combined bitwise: one says what kind of implicit use applies, the
 * other what it applies to.
 */
using System;

namespace DALRETRO.Domain.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        Access = 0x1,
        Assign = 0x2,
        InstantiatedWithFixedConstructorSignature = 0x4,
        InstantiatedNoFixedConstructorSignature = 0x8,
        /// <summary>
        /// Default is 0x1|0x2|0x4 = 0x7; instantiation without a fixed constructor signature is
        /// left out.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members,
        Default = Itself
    }
}
