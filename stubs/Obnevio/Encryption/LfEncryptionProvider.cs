// Stand-in for Obnevio.Encryption.LfEncryptionProvider of the maker's encryption library.
// TripleDES (ECB, key from the MD5 hash or the UTF-8 bytes of the key string) as in 003's internal copy;
// AES-256 (CBC, key = SHA-256 of the key string, IV written before the cipher text). A null key uses the
// provider's default key (here the SHA-256 of the empty string). Only data written by this stand-in round-trips.
namespace Obnevio.Encryption
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    public static class LfEncryptionProvider
    {
        /// <summary>
        /// Encrypts a string with AES-256 and returns it as Base64.
        /// </summary>
        public static string Encrypt(string stringToEncrypt, string key)
        {
            byte[] data = Encoding.UTF8.GetBytes(stringToEncrypt ?? string.Empty);
            using (Aes aes = Aes.Create())
            {
                aes.Key = AesKey(key);
                aes.GenerateIV();
                using (ICryptoTransform transform = aes.CreateEncryptor())
                {
                    byte[] cipher = transform.TransformFinalBlock(data, 0, data.Length);
                    return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
                }
            }
        }

        /// <summary>
        /// Decrypts a string that <see cref="Encrypt(string, string)"/> wrote with the default key.
        /// </summary>
        public static string Decrypt(string cipherString)
        {
            return Decrypt(cipherString, null, true, EncryptionAlgorithm.AES, false, true);
        }

        /// <summary>
        /// Decrypts a Base64 cipher string. For TripleDES, <paramref name="useHashing"/> takes the MD5 hash of the key
        /// and <paramref name="retry"/> tries again without the hash when that fails (then an empty string). For AES, <paramref name="hasIV"/>
        /// says the IV stands before the cipher text (otherwise a zero IV).
        /// </summary>
        public static string Decrypt(string cipherString, string key, bool retry, EncryptionAlgorithm algorithm, bool useHashing, bool hasIV)
        {
            byte[] data = Convert.FromBase64String(cipherString);
            if (algorithm == EncryptionAlgorithm.TripleDES)
            {
                try
                {
                    using (TripleDESCryptoServiceProvider tDes = new TripleDESCryptoServiceProvider())
                    {
                        tDes.Key = TripleDesKey(key ?? string.Empty, useHashing);
                        tDes.Mode = CipherMode.ECB;
                        tDes.Padding = PaddingMode.PKCS7;
                        using (ICryptoTransform transform = tDes.CreateDecryptor())
                        {
                            return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
                        }
                    }
                }
                catch (CryptographicException)
                {
                    if (retry && useHashing)
                    {
                        return Decrypt(cipherString, key, false, algorithm, false, hasIV);
                    }
                    return string.Empty;
                }
            }

            using (Aes aes = Aes.Create())
            {
                aes.Key = AesKey(key);
                int offset = hasIV ? aes.BlockSize / 8 : 0;
                aes.IV = hasIV ? data.Take(offset).ToArray() : new byte[aes.BlockSize / 8];
                using (ICryptoTransform transform = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, offset, data.Length - offset));
                }
            }
        }

        /// <summary>
        /// Mixes two GUIDs into one key string: the characters of their 32-digit forms, alternately.
        /// </summary>
        public static string MungeTwoGuids(string guid1, string guid2)
        {
            string first = Guid.Parse(guid1).ToString("N");
            string second = Guid.Parse(guid2).ToString("N");
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < first.Length; i++)
            {
                builder.Append(first[i]).Append(second[i]);
            }
            return builder.ToString();
        }

        private static byte[] AesKey(string key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
            }
        }

        private static byte[] TripleDesKey(string key, bool useHashing)
        {
            byte[] bytes;
            if (useHashing)
            {
                using (FIPSUtil.OverrideForDecryptions())
                using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                {
                    bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                }
            }
            else
            {
                bytes = Encoding.UTF8.GetBytes(key);
            }
            if (bytes.Length < 16 || bytes.Length > 24)
            {
                Array.Resize(ref bytes, bytes.Length < 16 ? 16 : 24);
            }
            return bytes;
        }
    }
}
