namespace DALRETRO.Domain.Enum
{
	/// <summary>
	/// Numbering starts at 1 with no zero member, so a default value of this type matches no named
	/// member.
	/// </summary>
	public enum VskladProductType
	{
		DTProduct = 1,
		DTTotalProduct = 2,
		DTSubProduct  = 3,
		SpecificationProduct = 4,
	}
}
