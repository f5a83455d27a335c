using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// Provides encryption and decryption services using the AES algorithm.
    /// </summary>
    public class EncryptionService : IEncryptionService, IDisposable
    {
        /// <summary>
        /// The key used for encryption and decryption.
        /// </summary>
        private readonly byte[] _encryptionKey;

        /// <summary>
        /// The initialization vector used for encryption and decryption.
        /// </summary>
        private readonly byte[] _encryptionIV;

        /// <summary>
        /// The AES algorithm instance.
        /// </summary>
        private readonly Aes _aes;

        /// <summary>
        /// The size of the encryption key in bits.
        /// </summary>
        private const int ENCRYPTION_KEY_SIZE = 256;

        /// <summary>
        /// The block size of the encryption algorithm in bits.
        /// </summary>
        private const int ENCRYPTION_BLOCK_SIZE = 128;

        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptionService"/> class.
        /// </summary>
        /// <param name="options">The encryption options.</param>
        public EncryptionService(CatalogsEncryptionOptions options)
        {
            _encryptionKey = Convert.FromBase64String(options.Key);
            _encryptionIV = Convert.FromBase64String(options.IV);
            _aes = CreateAes();
        }

        /// <summary>
        /// Encrypts the provided data using AES encryption.
        /// </summary>
        /// <param name="data">The data to encrypt.</param>
        /// <returns>The encrypted data.</returns>
        public byte[] Encrypt(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                throw new ArgumentNullException(nameof(data));
            }

            using (var encryptor = _aes.CreateEncryptor(_aes.Key, _aes.IV))
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(data, 0, data.Length);
                        cryptoStream.FlushFinalBlock();
                    }

                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Decrypts the provided data using AES decryption.
        /// </summary>
        /// <param name="data">The data to decrypt.</param>
        /// <returns>The decrypted data.</returns>
        public byte[] Decrypt(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // A fresh decryptor per call, as Encrypt does: a shared one is not reset to the IV after
            // each value on Mono and is not safe for concurrent calls.
            using (var decryptor = _aes.CreateDecryptor(_aes.Key, _aes.IV))
            using (var memoryStream = new MemoryStream(data))
            {
                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                {
                    using (var outputStream = new MemoryStream())
                    {
                        cryptoStream.CopyTo(outputStream);
                        return outputStream.ToArray();
                    }
                }
            }
        }
        
        /// <summary>
        /// Creates an AES instance with the specified key, IV, key size, and block size.
        /// </summary>
        private Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.KeySize = ENCRYPTION_KEY_SIZE;
            aes.BlockSize = ENCRYPTION_BLOCK_SIZE;
            aes.Key = _encryptionKey;
            aes.IV = _encryptionIV;
            return aes;
        }

        /// <summary>
        /// Disposes of the resources used by the <see cref="EncryptionService"/> class.
        /// </summary>
        public void Dispose()
        {
            _aes?.Dispose();
        }
    }
}
