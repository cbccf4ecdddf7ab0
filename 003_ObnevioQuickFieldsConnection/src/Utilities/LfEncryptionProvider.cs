using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Obnevio.Encryption;

namespace Obnevio.QuickFields.Connection.Utilities
{

    /// <summary>
    /// This class uses a symmetric key algorithm (TripleDES in ECB mode) to encrypt and 
    /// decrypt data. As long as encryption and decryption routines use the same key,
    /// where "same" means "identical byte-for-byte", anything encrypted
    /// can be decrypted. The key bytes are derived from a key string, optionally
    /// through an MD5 hash, and padded to 16 or 24 bytes when needed.
    /// </summary>
    internal class LfEncryptionProvider
    {
        #region Methods (public)

        public static byte[] ComputeHash(MemoryStream stream)
        {
            byte[] hash;

            if (!FIPSUtil.IsFipsEnabled)
            {
                using (MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider())
                {
                    //Incase the stream is not at zero index
                    stream.Seek(0, SeekOrigin.Begin);

                    hash = md5Provider.ComputeHash(stream);
                }
            }
            else
            {
                //Incase the stream is not at zero index
                stream.Seek(0, SeekOrigin.Begin);
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, (int)stream.Length);

                return data;
            }

            return hash;
        }

        /// <summary>
        /// Given a key string, this method computes an MD5 hash
        /// from that string (or takes its UTF-8 bytes) and returns it
        /// in a byte[] that's ready to use with TripleDES as a key.
        /// </summary>
        /// <param name="key">String key</param>
        /// <returns>16 or 24 byte key for TripleDES</returns>
        public static byte[] ComputeHash(string key, bool useMD5, bool isForDecryption = false)
        {
            byte[] resultByteArray = null;
            if (useMD5)
            {
                // Decryption derives the MD5 key even under FIPS, inside the override scope.
                // Encryption under FIPS skips MD5 and falls through to the raw UTF-8 key bytes.
                if (isForDecryption || !FIPSUtil.IsFipsEnabled)
                {
                    try
                    {
                        using (FIPSUtil.OverrideForDecryptions())
                        {
                            using (MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider())
                            {
                                resultByteArray = md5Provider.ComputeHash(Encoding.UTF8.GetBytes(key));
                                md5Provider.Clear();
                            }
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        throw;
                    }

                }
            }

            if (resultByteArray == null)
            {
                resultByteArray = Encoding.UTF8.GetBytes(key);
            }

            // TripleDES accepts only 16 or 24 key bytes. An MD5 hash is already 16 bytes. A raw
            // UTF-8 key is zero-padded or truncated: 10 bytes become 16 (six zeros), 20 become 24
            // (four zeros), and 30 are cut to 24.
            if (resultByteArray.Length != 16 && resultByteArray.Length != 24)
            {
                byte[] temp;
                if (resultByteArray.Length < 16)
                {
                    temp = new byte[16];
                }
                else
                {
                    temp = new byte[24];
                }
                for (int i = 0; i < temp.Length && i < resultByteArray.Length; i++)
                {
                    temp[i] = resultByteArray[i];
                }
                resultByteArray = temp;
            }

            return resultByteArray;
        }

        public static string TripleDESDecrypt(byte[] keyArray, byte[] encryptArray, int keyLength, bool usingMD5 = false)
        {
            using (TripleDESCryptoServiceProvider tDes = new TripleDESCryptoServiceProvider())
            {
                // The Key setter throws CryptographicException for a key of the wrong length or a
                // known weak key.
                tDes.Key = keyArray;
                tDes.Mode = CipherMode.ECB;
                tDes.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform cTransform = tDes.CreateDecryptor())
                {
                    // A wrong key or corrupt data usually fails the PKCS7 padding check with a
                    // CryptographicException, which Decrypt catches.
                    byte[] resultArray = cTransform.TransformFinalBlock(encryptArray, 0, encryptArray.Length);
                    //Release resources held by TripleDes Decryptor                
                    tDes.Clear();
                    //Return the decrypted data as a string
                    return Encoding.UTF8.GetString(resultArray);
                }
            }
        }

        public static string TripleDESEncrypt(byte[] keyArray, byte[] encryptArray, int keyLength, bool usingMD5 = false)
        {
            using (TripleDESCryptoServiceProvider tDes = new TripleDESCryptoServiceProvider())
            {
                tDes.Key = keyArray;
                tDes.Mode = CipherMode.ECB;
                tDes.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform cTransform = tDes.CreateEncryptor())
                {
                    byte[] resultArray = cTransform.TransformFinalBlock(encryptArray, 0, encryptArray.Length);
                    //Release resources held by TripleDes Encryptor                
                    tDes.Clear();
                    //Return the encrypted data into unreadable string format
                    return Convert.ToBase64String(resultArray, 0, resultArray.Length);
                }
            }
        }

        public static string Encrypt(string stringToEncrypt, bool useMD5, string key)
        {

            // Null is encrypted as the empty string. PKCS7 still emits one 8-byte block, so the
            // result is a 12-character Base64 string.
            if (stringToEncrypt == null)
            {
                stringToEncrypt = String.Empty;
            }

            byte[] keyArray = ComputeHash(key, useMD5);
            byte[] arrDataString = Encoding.UTF8.GetBytes(stringToEncrypt);

            TripleDESCryptoServiceProvider tDesAlgorithm = new TripleDESCryptoServiceProvider();
            tDesAlgorithm.Key = keyArray;
            tDesAlgorithm.Mode = CipherMode.ECB;
            tDesAlgorithm.Padding = PaddingMode.PKCS7;

            byte[] resultData = tDesAlgorithm.CreateEncryptor().TransformFinalBlock(arrDataString, 0, arrDataString.Length);

            tDesAlgorithm.Clear();

            return Convert.ToBase64String(resultData, 0, resultData.Length);
        }

        /// <summary>
        /// Decrypt a Base64 encoded cipher string into a string using a key
        /// </summary>
        /// <param name="cipherString"></param>
        /// <param name="useMD5"></param>
        /// <param name="key"></param>
        /// <param name="retry"></param>
        /// <returns></returns>
        public static string Decrypt(string cipherString, bool useMD5, string key, bool retry = true)
        {

            try
            {
                // Passing true keeps the MD5 key available under FIPS, so older ciphertext can
                // still be decrypted.
                byte[] keyArray = ComputeHash(key, useMD5, true);
                // A malformed Base64 string throws FormatException, which is not caught here.
                byte[] toEncryptArray = Convert.FromBase64String(cipherString);

                return TripleDESDecrypt(keyArray, toEncryptArray, key.Length, useMD5);
            }
            catch (CryptographicException)
            {
                // if MD5 fails then retry without the hash.
                // note: this should only happen for connection strings that were encrypted before the use of MD5 was introduced.
                if (retry & useMD5)
                {
                    // Passing retry as false limits this to one extra attempt with the raw key
                    // bytes. That attempt only happens if the MD5 attempt threw.
                    return Decrypt(cipherString, false, key, false);
                }
            }

            // A failed decryption returns the empty string, which cannot be told apart from
            // decrypting an encrypted empty or null input.
            return string.Empty;
        }

        #endregion Methods (public)
    }
}
