/*
 * Contract for two byte-array transforms, Encrypt and Decrypt, each returning a new array.
 */
namespace Cat.Desktop.SDK.Services
{
    public interface IEncryptionService
    {
		
		byte[] Encrypt(byte[] data);
		byte[] Decrypt(byte[] data);
	}
}
