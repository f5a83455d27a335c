/*
 * Entity states; implicit numbering makes Added 0 and None 4, the last.
 */
namespace DALRETRO.Domain.Models
{
	public enum PersistentState
	{
		Added,
		Unchanged,
		Modified,
		Deleted,
		None
	}
}
