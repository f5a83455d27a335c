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
		/// <summary>
		/// The list of goods (ведомость) under a declaration line: the sub-product row.
		/// </summary>
		LIST_GOODS = DTSubProduct,
	}
}
