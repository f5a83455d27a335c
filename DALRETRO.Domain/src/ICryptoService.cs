using System;

namespace DALRETRO.Domain
{
    /// <summary>
    /// Encryption of byte data and reversible conversion of code strings; callers dispose it.
    /// </summary>
    public interface ICryptoService : IDisposable
    {
        /// <summary>
        /// Шифрование данных
        /// </summary>        
        byte[] Crypt(byte[] data);

        /// <summary>
        /// Расшифровать данные
        /// </summary>
        byte[] Decrypt(byte[] cipherData);

        /// <summary>
        /// Расшифровать данные как json
        /// </summary>
        DecryptObject DecryptToJObject(byte[] cipherData);

        /// <summary>
        /// Обфуцирование кода
        /// </summary>
        string Obfuscate(string code);

        /// <summary>
        /// Деобфуцирование кода
        /// </summary>
        string Deobfuscate(string code);
    }
}
