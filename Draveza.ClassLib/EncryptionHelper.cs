using System.Security.Cryptography;
using System.Text;

namespace Draveza.ClassLib
{
    /// <summary>
    /// AES with a key taken from the configured text. Each cipher text carries its own IV in front.
    /// </summary>
    public static class EncryptionHelper
    {
        private static byte[] key;

        public static void SetConfigration(string key)
        {
            EncryptionHelper.key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        }

        public static string Encrypt(string text)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            return Convert.ToBase64String([.. aes.IV, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV)]);
        }

        public static string Decrypt(string text)
        {
            var bytes = Convert.FromBase64String(text);
            using var aes = Aes.Create();
            aes.Key = key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16)));
        }
    }
}
