/*
 * Declares an in-place byte transform; TnvedProvider encrypts the session key through it.
 */
namespace TnvedWebProvider
{
    public interface IHaspCrypt
    {
        void Crypt(byte[] data);
    }
}
