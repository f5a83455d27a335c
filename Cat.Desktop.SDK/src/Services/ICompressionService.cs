/*
 * Contract for two byte-array transforms, Compress and Decompress, each returning a new array.
 */
using System.IO.Compression;

namespace Cat.Desktop.SDK.Services
{
    public interface ICompressionService
    {
		byte[] Compress(byte[] data);
		byte[] Decompress(byte[] data);
	}
}
