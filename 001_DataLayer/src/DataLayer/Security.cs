/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, using Base64 for
 * ciphertext and UTF-8 for plaintext. Both directions build their cipher through CreateAes, so
 * they share the same key and IV.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace DataLayer
{
    public static class Security
    {
        public static string EncryptForAngular(string plainText)
        {
            using (Aes aes = CreateAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }

        public static string DecryptForAngular(string cipherText)
        {
            using (Aes aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }

        private static Aes CreateAes()
        {
            // The configured value's UTF-8 bytes serve as both Key and IV. The IV setter needs
            // exactly 16 bytes, so the setting must encode to 16 bytes; a 32-byte value would be a
            // valid key but fails on the IV.
            byte[] key = Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["AngularEncryptionKey"]);
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            aes.IV = key;
            return aes;
        }
    }
}
