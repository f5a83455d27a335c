using System;
using System.IO.Compression;
using System.IO;

namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// Provides compression and decompression services using the Gzip algorithm.
    /// </summary>
    public class CompressionService : ICompressionService
    {
        /// <summary>
        /// Compresses the provided data using Gzip compression.
        /// </summary>
        /// <param name="data">The data to compress.</param>
        /// <returns>The compressed data.</returns>
        public byte[] Compress(byte[] data)
        {
            using (var outputStream = new MemoryStream())
            {
                // The original length leads the output as a 4-byte int in machine byte order; a
                // 10-byte input starts with 0A 00 00 00 on little-endian hardware.
                var lengthBytes = BitConverter.GetBytes(data.Length);
                outputStream.Write(lengthBytes, 0, 4);

                // Disposing the GZipStream writes the gzip trailer and also closes outputStream.
                // ToArray still works on a closed MemoryStream, so it must come after this block.
                using (var compressionStream = new GZipStream(outputStream, CompressionMode.Compress))
                {
                    compressionStream.Write(data, 0, data.Length);
                    compressionStream.Flush();
                }

                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// Decompresses the provided data using Gzip decompression.
        /// </summary>
        /// <param name="data">The data to decompress.</param>
        /// <returns>The decompressed data.</returns>
        public byte[] Decompress(byte[] data)
        {
            using (var inputStream = new MemoryStream(data))
            {
                var lengthBytes = new byte[4];
                // These are the 4 length bytes that Compress writes before the gzip data.
                inputStream.Read(lengthBytes, 0, 4);
                var length = BitConverter.ToInt32(lengthBytes, 0);

                using (var decompressionStream = new GZipStream(inputStream, CompressionMode.Decompress))
                {
                    var result = new byte[length];
                    var offset = 0;
                    // GZipStream.Read may return fewer bytes than asked, so reading loops. If the
                    // data ends early, the rest of result stays zero.
                    while (offset < length)
                    {
                        var read = decompressionStream.Read(result, offset, length - offset);
                        if (read == 0) break;
                        offset += read;
                    }
                    return result;
                }
            }
        }
    }
}
