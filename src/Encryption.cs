using System;
using System.Security.Cryptography;
using System.Text;

namespace MidaDor
{
    /// <summary>
    /// Encrypts the attribute XML stored at the end of each photo. The key is the tag stored in
    /// the trailer ("01"); AES key and IV are derived from it. The result is Base64, so every
    /// character is one byte, as the trailer's size arithmetic assumes.
    /// </summary>
    internal static class Encryption
    {
        private static readonly byte[] salt = Encoding.ASCII.GetBytes("MidaDor+ GSE");

        private static SymmetricAlgorithm CreateCipher(string key)
        {
            Rfc2898DeriveBytes keyBytes = new Rfc2898DeriveBytes(key, salt, 1000);
            SymmetricAlgorithm cipher = Aes.Create();
            cipher.Key = keyBytes.GetBytes(32);
            cipher.IV = keyBytes.GetBytes(16);
            return cipher;
        }

        public static string EncryptString(string text, string key)
        {
            using (SymmetricAlgorithm cipher = CreateCipher(key))
            using (ICryptoTransform encryptor = cipher.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string DecryptString(string text, string key)
        {
            using (SymmetricAlgorithm cipher = CreateCipher(key))
            using (ICryptoTransform decryptor = cipher.CreateDecryptor())
            {
                byte[] encrypted = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length));
            }
        }
    }
}
