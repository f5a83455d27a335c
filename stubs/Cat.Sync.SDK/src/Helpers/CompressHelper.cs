// Stand-in for Cat.Sync.SDK.Helpers.CompressHelper of the catalog maker's Cat.Sync SDK (written from its callers).
using System;
using System.IO;
using System.IO.Compression;

namespace Cat.Sync.SDK.Helpers
{
    public static class CompressHelper
    {
        /// <summary>
        /// Unpacks GZip data, either plain or behind a 4-byte length prefix (the layout of
        /// Cat.Desktop.SDK's CompressionService). Anything else is returned unchanged.
        /// </summary>
        public static byte[] TryDecompress(byte[] data)
        {
            if (data == null)
                return null;

            if (IsGZip(data, 0))
                return Unpack(data, 0);

            if (IsGZip(data, 4) && BitConverter.ToInt32(data, 0) >= 0)
                return Unpack(data, 4);

            return data;
        }

        private static bool IsGZip(byte[] data, int offset)
        {
            return data.Length >= offset + 10 && data[offset] == 0x1F && data[offset + 1] == 0x8B && data[offset + 2] == 0x08;
        }

        private static byte[] Unpack(byte[] data, int offset)
        {
            using (var input = new MemoryStream(data, offset, data.Length - offset))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
