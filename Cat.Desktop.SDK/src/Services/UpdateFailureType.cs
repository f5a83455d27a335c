/*
 * Kinds of update failure; disk, internet and unexpected errors each come in Critical and
 * NonCritical forms.
 */
namespace Cat.Desktop.SDK.Services
{
	public enum UpdateFailureType
	{
		SyncFailed,
		StructVersionMismatch,
		LowDiskSpaceCritical,
		LowDiskSpaceNonCritical,
		NoInternetAccessCritical,
		NoInternetAccessNonCritical,
		UnexpectedErrorCritical,
		UnexpectedErrorNonCritical
	}
}
