/*
 * Parameter status levels; None is 0 and Error, at 3, is the highest.
 */
namespace DALRETRO.Domain.Enum
{
	public enum VskladParameterStatus
	{
		None    = 0,
		Valid   = 1,
		Warning = 2,
		Error   = 3,
    }
}
