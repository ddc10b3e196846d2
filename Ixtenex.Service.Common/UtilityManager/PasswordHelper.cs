/*
 * Encrypt either hashes or AES-encrypts with a key and IV fixed for the process. VerifyPassword
 * re-encrypts the input and compares the text, and GeneratePassword draws random passwords.
 */
using System.Security.Cryptography;
using System.Text;

namespace Ixtenex.Service.Common.UtilityManager
{
    /// <summary>
    /// Passwords are stored either reversibly (AES, base64) or, with useHashing, as the lowercase hex
    /// SHA-256 that a database can also compute with SHA2(value, 256).
    /// </summary>
    public static class PasswordHelper
    {
        /// <summary>
        /// The key is derived from a constant, so it is the same on every start and earlier
        /// ciphertexts still verify.
        /// </summary>
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Ixtenex.Service.Common.PasswordHelper"));
        /// <summary>
        /// A fixed IV makes equal inputs give equal ciphertext, which VerifyPassword depends on.
        /// </summary>
        private static readonly byte[] IV = MD5.HashData(Key);

        public static string Encrypt(string? plainText, bool useHashing = false)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
            if (useHashing)
                return Convert.ToHexStringLower(SHA256.HashData(bytes));
            using Aes aes = Aes.Create();
            aes.Key = Key;
            return Convert.ToBase64String(aes.EncryptCbc(bytes, IV));
        }

        public static bool VerifyPassword(string? plainText, string? storedPassword)
        {
            // This matches only the AES form, never a hashed one. A null stored value gives false,
            // and a null input counts as empty text.
            return storedPassword != null && Encrypt(plainText) == storedPassword;
        }

        public static string HashPasswordWithChannelId(string password, int channelId)
        {
            // Channel 7 with password "abc" hashes the text "7:abc".
            return Encrypt($"{channelId}:{password}", true);
        }

        public static string GeneratePassword(int length, bool includeSpecialCharacters)
        {
            // The set omits I, O, l, 0 and 1.
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789";
            string chars = includeSpecialCharacters ? letters + "!@#$%^&*" : letters;
            return RandomNumberGenerator.GetString(chars, length);
        }
    }
}
