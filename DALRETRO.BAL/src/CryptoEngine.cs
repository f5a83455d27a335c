/*
 * Converts a string to Base64 Triple DES ciphertext and back, using a key from the static key
 * string, ECB mode and PKCS7 padding; Decrypt reverses Encrypt only while these settings match.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace DALRETRO.BAL
{
    public class CryptoEngine
    {
        /// <summary>
        /// Its UTF-8 bytes form the key, so changing it breaks decryption of earlier output.
        /// </summary>
        private static string key = "PLACEHOLDERKEY16";

        public static string Encrypt(string password)
        {
            byte[] results;
            System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();
            TripleDESCryptoServiceProvider tdesAlgorithm = new TripleDESCryptoServiceProvider();
            tdesAlgorithm.Key = UTF8.GetBytes(key);
            tdesAlgorithm.Mode = CipherMode.ECB;
            tdesAlgorithm.Padding = PaddingMode.PKCS7;
            byte[] dataToEncrypt = UTF8.GetBytes(password);
            ICryptoTransform encryptor = tdesAlgorithm.CreateEncryptor();
            // PKCS7 pads to the next 8-byte block, adding a full block when the input is already
            // aligned: 5 bytes become 8 (12 Base64 characters), and 8 bytes become 16.
            results = encryptor.TransformFinalBlock(dataToEncrypt, 0, dataToEncrypt.Length);
            tdesAlgorithm.Clear();
            return Convert.ToBase64String(results, 0, results.Length);
        }

        public static string Decrypt(string password)
        {
            byte[] results;
            System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();
            TripleDESCryptoServiceProvider tdesAlgorithm = new TripleDESCryptoServiceProvider();
            tdesAlgorithm.Key = UTF8.GetBytes(key);
            tdesAlgorithm.Mode = CipherMode.ECB;
            tdesAlgorithm.Padding = PaddingMode.PKCS7;

            // Input that is not Base64 throws FormatException here.
            byte[] dataToDecrypt = Convert.FromBase64String(password);
            ICryptoTransform decryptor = tdesAlgorithm.CreateDecryptor();
            results = decryptor.TransformFinalBlock(dataToDecrypt, 0, dataToDecrypt.Length);
            tdesAlgorithm.Clear();
            return UTF8.GetString(results);
        }
    }
}
