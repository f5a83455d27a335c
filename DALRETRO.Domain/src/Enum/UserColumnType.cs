/*
 * Column value kinds with explicit numbers; String is 0, the default.
 */
namespace DALRETRO.Domain.Enum
{
	public enum UserColumnType
	{
		String   = 0,
		DateTime = 1,
		Double   = 2,
		Decimal  = 3,
		Int      = 4,
		Bool     = 5,
	}
}
