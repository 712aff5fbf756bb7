// Stand-in for the product's security helper assembly (Torritix.SupportAssist.Client.SecurityHelper):
// random keys, AES-GCM encryption of strings under such a key, and SHA-256 file hashes.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Torritix.SupportAssist.Client.SecurityHelper
{
    /// <summary>
    /// Encrypts and decrypts strings
    /// </summary>
    public interface IEncryptionDecryption
    {
        string GenerateRandomSecureKey();
        string EncryptString(string plainText, string key);
        string DecryptString(string cipherText, string key);
    }

    /// <summary>
    /// AES-GCM under a random 256-bit key; the key and the cipher text are Base64.
    /// </summary>
    public class EncryptionDecryption : IEncryptionDecryption
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;

        public string GenerateRandomSecureKey()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        }

        public string EncryptString(string plainText, string key)
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            byte[] output = new byte[NonceSize + TagSize + plain.Length];
            Span<byte> nonce = output.AsSpan(0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using (var aes = new AesGcm(Convert.FromBase64String(key), TagSize))
            {
                aes.Encrypt(nonce, plain, output.AsSpan(NonceSize + TagSize), output.AsSpan(NonceSize, TagSize));
            }
            return Convert.ToBase64String(output);
        }

        /// <summary>
        /// Returns null when the text was not encrypted under this key.
        /// </summary>
        public string DecryptString(string cipherText, string key)
        {
            try
            {
                byte[] input = Convert.FromBase64String(cipherText);
                byte[] plain = new byte[input.Length - NonceSize - TagSize];
                using (var aes = new AesGcm(Convert.FromBase64String(key), TagSize))
                {
                    aes.Decrypt(input.AsSpan(0, NonceSize), input.AsSpan(NonceSize + TagSize), input.AsSpan(NonceSize, TagSize), plain);
                }
                return Encoding.UTF8.GetString(plain);
            }
            catch (Exception ex) when (ex is CryptographicException || ex is FormatException || ex is ArgumentException || ex is OverflowException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// File hashes
    /// </summary>
    public static class HashUtility
    {
        /// <summary>
        /// SHA-256 of the file, as hex
        /// </summary>
        public static string GetHashFromFile(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return Convert.ToHexString(SHA256.HashData(stream));
            }
        }
    }
}
