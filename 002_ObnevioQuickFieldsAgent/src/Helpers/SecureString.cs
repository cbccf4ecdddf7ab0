using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Obnevio.QuickFields.Agent.Serialization;
using System.Text;

namespace Obnevio.QuickFields.Agent.Helpers
{
    /// <summary>
    /// The bool argument receives isLegacyKey when encrypting and useHashing when decrypting; true
    /// means the key string is MD5-hashed instead of Base64-decoded.
    /// </summary>
    public delegate string EncryptDelegate(string stringToEncrypt, bool useMD5, string key);
    public delegate string DecryptDelegate(string cipherString, bool useMD5, string key);

    /// <summary>
    /// Provides a class to store and manipulate encrypted strings.
    /// </summary>
    [Serializable]
    [XmlRoot("LfSecureString")]
    public class SecureString : IComparable, ICloneable, IComparable<SecureString>, IComparable<String>, IEquatable<SecureString>, IXmlSerializable, ILfSerializable
    {
        /// <summary>
        /// XML element name for <see cref= "SecureString" /> objects.
        /// </summary>
        public const String XmlElementName = "SecureString";

        /// <summary>
        /// Version of <see cref="SecureString"/> objects.
        /// 1 : Version without "version" attribute.
        ///     This stores the cypher value - which is encrypted with a String with a universal public key.
        /// 2 : Version with a "version" attribute and its separate key.
        ///     This stores the cypher value - which is encrypted with a universal key.
        /// </summary>
        public const int Version = 2;

        /// <summary>
        /// Shared by all instances and filled on first use; it is encrypted with nonLegacykey
        /// whatever customKey an instance has.
        /// </summary>
        private static String emptyEncryptString;

        private static String legacyKey;

        private static String nonLegacykey;
        private string cipherValue;

        private string customKey;
        public EncryptDelegate EncryptFunction;

        public DecryptDelegate DecryptFunction;

        /// <summary>
        /// XML version attribute for <see cref = "SecureString" /> objects.
        /// </summary>
        public const string XmlAttributeVersion = "Version";

        /// <summary>
        /// Returns the cypher encrypted string.
        /// </summary>
        public string Cipher
        {
            get { return cipherValue; }
            // No validation; the value must be a cipher under this instance's key form for Decrypt
            // to succeed.
            set { cipherValue = value; }
        }

        /// <summary>
        /// If true, use the FIPS-aware "AesManaged" cipher on both ends instead of the default "TripleDesCryptoServiceProvider" algorithm.
        /// Not currently supported due to a bug in the s100WS serverside aes.decrypt() method.
        /// </summary>
        public bool IsFIPSAware { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public String Value
        {
            get
            {
                // Returns the masked text of ToString, never the plaintext; call Decrypt() for the
                // clear value.
                return ToString();
            }
            set
            {
                // Optimized code to improve performance when setting SecureStrings to empty.
                if (value == String.Empty)
                {
                    if (emptyEncryptString == null)
                        emptyEncryptString = Encrypt(String.Empty, nonLegacykey);
                    cipherValue = emptyEncryptString;
                    return;
                }

                cipherValue = Encrypt(value);
            }
        }

        /// <summary>
        /// Gets or sets the custom key used instead of the default key.
        /// </summary>
        internal string CustomKey
        {
            get { return customKey; }
            set { customKey = value; }
        }

        static SecureString()
        {
            // secure, but hard-coded key.
            legacyKey = "<LEGACY_KEY_PASSPHRASE>";

            // insecure, but hard-coded key.
            nonLegacykey = "<BASE64_3DES_KEY>";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureString"/> class.
        /// </summary>
        public SecureString()
        {
            if (emptyEncryptString == null)
                emptyEncryptString = Encrypt(String.Empty, nonLegacykey);

            cipherValue = emptyEncryptString;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureString"/> class.
        /// </summary>
        /// <param name="password">The plaintext password to encrypt.</param>
        public SecureString(String password)
        {
            cipherValue = Encrypt(password);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureString"/> class.
        /// </summary>
        /// <param name="password">The plaintext password.</param>
        /// <param name="isCipher">when true, indicates the <strong>key</strong> parameter contains a precalculated password that
        /// has already been encrypted.</param>
        public SecureString(String password, Boolean isCipher)
        {
            if (isCipher)
            {
                cipherValue = password;
            }
            else
            {
                cipherValue = Encrypt(password);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureString"/> class.
        /// </summary>
        /// <param name="password">The plaintext password.</param>
        /// <param name="isCipher">when true, indicates the <strong>key</strong> parameter contains a precalculated password that
        /// has already been encrypted.</param>
        /// <param name="isLegacyKey">True if the key (the second argument) is still a legacy key.</param>
        public SecureString(String password, Boolean isCipher, Boolean isLegacyKey)
        {
            // Must override isCipher to be false; since it's a different key anyway.
            if (isCipher && isLegacyKey)
            {
                password = Decrypt(password, isLegacyKey);
                isCipher = false;
            }
            if (isCipher)
            {
                cipherValue = password;
            }
            else
            {
                // Encrypt defaults to the non-legacy key, so a legacy cipher passed in is stored
                // re-encrypted under nonLegacykey (or customKey).
                cipherValue = Encrypt(password);
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="SecureString"/> class.
        /// </summary>
        /// <param name="password">The plaintext password.</param>
        /// <param name="isCipher">when true, indicates the <strong>key</strong> parameter contains a precalculated password that
        /// has already been encrypted.</param>
        /// <param name="isLegacyKey">True if the key (the second argument) is still a legacy key.</param>
        /// <param name="customKey">use the custom key instead of the default key.</param>
        public SecureString(String password, Boolean isCipher, Boolean isLegacyKey, String customKey)
        {
            // customKey must be assigned before the legacy decryption and the re-encryption below,
            // because both pick customKey over the default keys whenever it is non-empty.
            this.customKey = customKey;

            // Must override isCipher to be false; since it's a different key anyway.
            if (isCipher && isLegacyKey)
            {
                password = Decrypt(password, true);
                isCipher = false;
            }
            if (isCipher)
            {
                cipherValue = password;
            }
            else
            {
                // isLegacyKey is still true here, so a legacy cipher is re-encrypted in the
                // hashed-key form (with customKey if set) rather than converted to the Base64-key
                // form as in the three-argument constructor.
                cipherValue = Encrypt(password, isLegacyKey);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureString"/> class.
        /// </summary>
        /// <param name="password">The plaintext password.</param>
        /// <param name="isCipherValue">when true, indicates the <strong>key</strong> parameter contains a precalculated password that
        /// has already been encrypted.</param>
        /// <param name="customKey">use the custom key instead of the default key.</param>
        public SecureString(String password, Boolean isCipherValue, String customKey)
        {
            this.customKey = customKey;

            if (isCipherValue)
            {
                cipherValue = password;
            }
            else
            {
                cipherValue = Encrypt(password);
            }
        }

        /// <summary>
        /// inits from copy.
        /// </summary>
        /// <param name="copy">The copy.</param>
        private SecureString(SecureString copy)
        {
            // EncryptFunction, DecryptFunction and IsFIPSAware are not copied, so a clone uses the
            // built-in 3DES routines.
            cipherValue = copy.cipherValue;
            customKey = copy.customKey;
        }

        /// <summary>
        /// Sets the cipher value.
        /// </summary>
        /// <param name="cipher">The cipher.</param>
        public void AssignKey(String cipher)
        {
            // Stored as given; it must be Base64 produced under this instance's key or Decrypt
            // will fail.
            cipherValue = cipher;
        }

        /// <summary>
        /// Returns a string with asterisks instead of the actual clear string.
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // The array length is cipherValue.Length + (10 - cipherValue.Length), so the result is
            // always exactly ten asterisks and never reveals the cipher length; a 24-character
            // cipher still yields "**********".
            int requiredStars = 10 - cipherValue.Length;
            char[] stars = new char[cipherValue.Length + requiredStars];
            for (int i = 0; i < stars.Length; i++) stars[i] = '*';
            return new String(stars);
        }

        /// <summary>
        /// Decrypts myself to find the plaintext password.  Using weak encryption, so you should not be able to 
        /// determine the password from the encrypted format.
        /// </summary>
        public String Decrypt()
        {
            // Assumes the non-legacy form; a cipher still in the legacy form needs Decrypt(true).
            return Decrypt(cipherValue, false);
        }

        /// <summary>
        /// Decrypts myself to find the plaintext password.  Using weak encryption, so you should not be able to 
        /// determine the password from the encrypted format.
        /// </summary>
        /// <param name="isLegacy">True if the key is still the legacy key.</param>
        public String Decrypt(Boolean isLegacy)
        {
            return Decrypt(cipherValue, isLegacy);
        }

        #region IComparable Members

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public int CompareTo(Object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            // The string test must come before the IConvertible test, since string is also
            // IConvertible and would otherwise take the ToString path.
            if (obj is string)
            {
                string stringObj = (string)obj;
                return String.Compare(Decrypt(), stringObj);
            }

            if (obj is char[])
            {
                String stringObj = new String((char[])obj);
                return String.Compare(Decrypt(), stringObj);
            }

            // SecureString arguments are ordered by cipher text, not plaintext, so instances under
            // different keys compare unequal even with the same plaintext.
            if (obj is SecureString)
                return CompareTo(obj as SecureString);

            // Numbers, dates and other convertibles compare against the plaintext through their
            // default ToString formatting.
            if (obj is IConvertible)
            {
                String stringObj = ((Object)((IConvertible)obj)).ToString();
                return String.Compare(Decrypt(), stringObj);
            }

            // Reached only for types that are not string, char[], SecureString or IConvertible.
            throw new InvalidOperationException();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Clones this instance to another new <see cref="SecureString"/> instance.
        /// </summary>
        /// <returns>New <see cref="SecureString"/> instance.</returns>
        public SecureString Clone()
        {
            return new SecureString(this);
        }
        #endregion

        #region IComparable<SecureString> Members

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public int CompareTo(SecureString other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            // Ordinal of the Base64 cipher text, so the ordering has no relation to the plaintext
            // ordering.
            return String.Compare(cipherValue, other.cipherValue);
        }

        #endregion

        #region IComparable<String> Members

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public int CompareTo(String other)
        {
            // String.Compare ranks any string above null, so a null argument returns 1 rather than
            // throwing.
            return String.Compare(Decrypt(), other);
        }
        #endregion

        #region IEquatable<SecureString> Members

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(SecureString other)
        {
            // Unlike Equals(object), a null argument throws instead of returning false.
            if (other == null)
                throw new ArgumentNullException("other");

            return String.Equals(other.cipherValue, cipherValue);
        }
        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Gets the XSD schema.
        /// </summary>
        /// <returns></returns>
        public XmlSchema GetSchema()
        {
            // Returning null is the expected answer for IXmlSerializable.GetSchema.
            return null;
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <exception cref="System.ArgumentNullException">reader</exception>
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // Any other element name leaves the reader where it is and the cipher unchanged.
            if (reader.Name.CompareTo(SecureString.XmlElementName) == 0)
            {
                // if version attribute does not exist - default to 1
                int version = XmlExtensions.GetAttributeAsInt32(reader, XmlAttributeVersion, 1);
                // A missing Value attribute leaves cipherValue null.
                cipherValue = reader.GetAttribute("Value");

                // Try to convert our cipher string if its version 1, so that it uses our new non-legacy key
                if (version == 1)
                {
                    TryConvertingCipherFormat();
                }

                // WriteXml emits the element with attributes only, so one Read moves past the
                // whole element.
                reader.Read();
            }
        }

        private void TryConvertingCipherFormat()
        {
            try
            {
                // Version 1 ciphers are read with the hashed legacy key and rewritten under the
                // Base64 key; if either step throws, cipherValue keeps the text read from the
                // attribute.
                string plainText = Decrypt(cipherValue, true);
                cipherValue = Encrypt(plainText, false);
            }
            // If this fails, we don't want to stop whatever was trying to load this password
            // Just swallow the exception
            catch
            {

            }
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <exception cref="System.ArgumentNullException">writer</exception>
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            writer.WriteStartElement(XmlElementName);
            XmlExtensions.WriteAttributeString(writer, XmlAttributeVersion, Version);
            writer.WriteAttributeString("Value", cipherValue);
            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Determines whether the specified <see cref="object" />,is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // The type filter mirrors CompareTo(object), so types it would reject return false
            // here instead of throwing.
            if (obj == null || !(obj is string || obj is char[] || obj is SecureString || obj is IConvertible))
                return false;
            return CompareTo(obj) == 0;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the cipher text, so two instances with the same plaintext hash alike only
            // when encrypted under the same key.
            return cipherValue.GetHashCode();
        }

        void ILfSerializable.ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            ReadXml(reader);
        }

        void ILfSerializable.WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            WriteXml(writer);
        }

        /// <summary>
        /// This is the raw encryption function, which requires explicitly passing in the key
        /// </summary>
        /// <param name="stringToEncrypt">The plain text to be encrypted</param>
        /// <param name="key">This may either be a password (legacy) or an actual key (non-legacy)</param>
        /// <param name="isLegacyKey">if False, this is assumed to be a Base64-encoded key</param>
        private string Encrypt(string stringToEncrypt, string key, bool isLegacyKey = false)
        {
            // A set delegate replaces the built-in routine entirely, including the null-to-empty
            // step below, so it receives stringToEncrypt exactly as passed.
            if (EncryptFunction != null)
            {
                return EncryptFunction(stringToEncrypt, isLegacyKey, key);
            }

            if (stringToEncrypt == null)
                stringToEncrypt = String.Empty;

            byte[] hashedKey;
            if (isLegacyKey)
            {
                using (MD5CryptoServiceProvider md5Hash = new MD5CryptoServiceProvider())
                {
                    // Compute the key's hash.
                    hashedKey = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(key));
                    md5Hash.Clear();
                }
            }
            else
            {
                // A non-legacy key must be Base64 for 16 or 24 bytes; other text throws
                // FormatException here, or the Key setter rejects the decoded length.
                hashedKey = Convert.FromBase64String(key);
            }

            byte[] clearTextBytes = Encoding.UTF8.GetBytes(stringToEncrypt);
            using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
            {
                tdes.Key = hashedKey;
                // ECB with a fixed key maps equal plaintexts to equal ciphers, which lets the
                // empty cipher be cached and lets cipher equality stand for plaintext equality
                // under the same key.
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform cTransform = tdes.CreateEncryptor())
                {
                    // With 8-byte blocks and PKCS7 padding the output is (n / 8 + 1) * 8 bytes: an
                    // empty input gives 8 bytes, 12 Base64 characters; 10 UTF-8 bytes give 16
                    // bytes, 24 characters.
                    byte[] cipherBytes = cTransform.TransformFinalBlock(clearTextBytes, 0, clearTextBytes.Length);
                    tdes.Clear();
                    return Convert.ToBase64String(cipherBytes, 0, cipherBytes.Length);
                }
            }
        }

        private string Decrypt(string cipherString, bool useHashing, string key)
        {
            if (DecryptFunction != null)
            {
                return DecryptFunction(cipherString, useHashing, key);
            }

            byte[] cipherBytes = Convert.FromBase64String(cipherString);

            byte[] hashedKey;
            if (useHashing)
            {
                // Only the decryption path hashes the key inside this scope; the encryption path
                // hashes without it.
                using (FIPSUtil.OverrideForDecryptions())
                {
                    using (MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider())
                    {
                        hashedKey = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(key));
                        hashmd5.Clear();
                    }
                }
            }
            else
            {
                hashedKey = Convert.FromBase64String(key);
            }


            using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
            {
                // Set the secret key for the tripleDES algorithm.
                tdes.Key = hashedKey;

                // Mode of operation. there are other 3 modes. We choose ECB(Electronic
                // code Book)
                tdes.Mode = CipherMode.ECB;

                // Padding mode(if any extra byte added).
                tdes.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform cTransform = tdes.CreateDecryptor())
                {
                    byte[] resultBytes = cTransform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                    tdes.Clear();
                    return System.Text.Encoding.UTF8.GetString(resultBytes);
                }
            }
        }


        /// <summary>
        /// Encrypts the string with 3DES encryption. For legacy keys, the key is an MD5 hash of a string. The plaintext, cipher and password are
        /// converted to byte arrays using an Eight-bit Unicode Transfer Format (UTF-8) encoding. This parallels the encryption parameters
        /// in System.Data.dll
        /// </summary>
        /// Note: This cannot be an extension method, as this is kept for backwards compatibility
        /// <param name="stringToEncrypt">Single byte plaintext to encrypt with 3DES.</param>
        /// <param name="isLegacyKey">true if the password needs to be hashed.</param>
        private string Encrypt(string stringToEncrypt, bool isLegacyKey = false)
        {
            // An empty customKey counts as absent, so the default key for the chosen form is used.
            if (string.IsNullOrEmpty(customKey))
                return Encrypt(stringToEncrypt, isLegacyKey ? legacyKey : nonLegacykey, isLegacyKey);

            return Encrypt(stringToEncrypt, customKey, isLegacyKey);
        }

        /// <summary>
        /// Decipher a 3DES encrypted string to plaintext.
        /// </summary>
        /// <param name="cipherString">The cipher.</param>
        /// <param name="isLegacyValue">if set to <c>true</c>, the value was encrypted with a legacy key.</param>
        /// <returns></returns>
        private string Decrypt(string cipherString, bool isLegacyValue = false)
        {
            // This check runs before the key is chosen, so the cached empty cipher, which is
            // always made with nonLegacykey, decrypts to empty even on an instance with a
            // customKey.
            if (cipherString == emptyEncryptString)
                return String.Empty;

            if (string.IsNullOrEmpty(customKey))
            {
                // in this case, we're just using the default key for this session.
                String foundKey = isLegacyValue ? legacyKey : nonLegacykey;
                return Decrypt(cipherString, isLegacyValue, foundKey);
            }

            // hack, to get around a stupid situation where we already know the key and the key is hashed,
            // so we wouldn't want to hash this correct key, but we need to hash this for legacy keys
            return Decrypt(cipherString, isLegacyValue, customKey);
        }
    }
}
