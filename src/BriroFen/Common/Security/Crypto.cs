/*
 * Converts strings to Base64 AES cipher text and back. The constructor derives the key and vector
 * bytes once from the model's strings. Each call then builds a fresh transform from them, so both
 * sides need the same model values.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BriroFen.Common.Security
{
    /// <summary>
    /// Encrypts and decrypts strings with AES; the key and vector of any length are hashed to the
    /// cipher's sizes, and the cipher text travels as Base64.
    /// </summary>
    public class Crypto
    {
        private readonly byte[] key;
        private readonly byte[] vector;

        public Crypto(CryptoModel cryptoModel)
        {
            using (var sha256 = SHA256.Create())
            using (var md5 = MD5.Create())
            {
                // SHA-256 gives 32 bytes, so AES uses a 256-bit key whatever the key string's
                // length.
                key = sha256.ComputeHash(Encoding.UTF8.GetBytes(cryptoModel.Key));
                // MD5 gives 16 bytes, which matches the AES block size the vector must have.
                vector = md5.ComputeHash(Encoding.UTF8.GetBytes(cryptoModel.Vector));
            }
        }

        public string EncryptString(string plainText)
        {
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(key, vector))
            {
                var plainBytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }

        public string UncryptString(string cipherText)
        {
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(key, vector))
            {
                // Malformed Base64 throws here, and a wrong key or vector usually fails on padding
                // in TransformFinalBlock.
                var cipherBytes = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }
    }
}
