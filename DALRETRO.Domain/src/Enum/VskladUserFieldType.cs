/*
 * Value kinds whose numbers match UserColumnType member for member.
 */
namespace DALRETRO.Domain.Enum
{
	public enum VskladUserFieldType
	{
		String   = 0,
		DateTime = 1,
		Double   = 2,
		Decimal  = 3,
		Int      = 4,
		Bool     = 5,
	}
}
