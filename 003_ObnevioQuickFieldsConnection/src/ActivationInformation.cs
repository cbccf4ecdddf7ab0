/*
 * Holds an activation record (license path, activation time, expired flag, key and grace period)
 * and stores it as encrypted XML in an "activation.xml" file in the license directory.
 * ReadActivationInformation builds an instance from that file when it exists, or from defaults
 * when it does not. It then falls back to the supplied license file and loads a key from an
 * "ActivationKey" file beside the license. Save turns the fields into text with SaveDetails,
 * encrypts them, wraps them in an activation element and copies the result into place. Read and
 * Save both stage data through a random temp file and copy under the same named system mutex.
 * ReadDetails must read the child elements in exactly the order SaveDetails writes them.
 */
using Obnevio.Encryption;
using Obnevio.QuickFields.Connection.Utilities;
using LfEncryptionProvider = Obnevio.Encryption.LfEncryptionProvider;
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Security activation details.
    /// </summary>
    public sealed class ActivationInformation
    {
        /// <summary>
        /// Used only to decrypt files whose version attribute is below CurrentEncryptionVersion;
        /// Save always writes the current version, which decrypts without this key.
        /// </summary>
        private const string ActivationCipherKey = "<activation-cipher-key>";

        /// <summary>
        /// xml attribute representing the file version of activation.xml file
        /// </summary>
        public const string XmlAttributeVersion = "version";

        /// <summary>
        /// Current version of the activation file encryption.
        /// </summary>
        private const int CurrentEncryptionVersion = 3;

        /// <summary>
        /// Private constructor for <see cref="ActivationInformation"/> class called by <see cref="ActivationInformation.ReadActivationInformation(string)"/>.
        /// </summary>
        private ActivationInformation() { }

        private string licenseFile = string.Empty;

        /// <summary>
        /// Gets or sets the filename of the license.
        /// </summary>
        public string LicenseFile
        {
            get { return licenseFile; }
            set { licenseFile = value; }
        }

        /// <summary>
        /// Stored as a Windows file time, which counts 100-nanosecond ticks since 1601 UTC; both
        /// ActivationDate and ActivationFileTime read and write this one field.
        /// </summary>
        private long activationFileTime;

        /// <summary>
        /// For serialization only.
        /// </summary>
        public DateTime ActivationDate
        {
            get { return DateTime.FromFileTime(activationFileTime).ToLocalTime(); }
            // The value is converted to UTC before ToFileTime. A date assigned here replaces any
            // file time set earlier.
            set { activationFileTime = value.ToUniversalTime().ToFileTime(); }
        }

        /// <summary>
        /// Gets or sets the filetime of the activation.
        /// </summary>
        [ConfigurationProperty("date")]
        public long ActivationFileTime
        {
            get { return activationFileTime; }
            set { activationFileTime = value; }
        }

        private bool activationExpired;

        /// <summary>
        /// Gets or sets a value indicating whether this activation expired.
        /// </summary>
        public bool ActivationExpired
        {
            get { return activationExpired; }
            set { activationExpired = value; }
        }

        private string activationKey;

        /// <summary>
        /// Gets or sets the activation's key.
        /// </summary>
        public string ActivationKey
        {
            get { return activationKey; }
            set { activationKey = value; }
        }

        private int gracePeriod;

        /// <summary>
        /// Gets or sets the grace period.
        /// </summary>
        public int GracePeriod
        {
            get { return gracePeriod; }
            set { gracePeriod = value; }
        }

        /// <summary>
        /// Reads this activation information.
        /// </summary>
        /// <returns>Activation information.</returns>
        public static ActivationInformation ReadActivationInformation(string defaultLicenseFile)
        {
            // The caller always gets an instance, even when no activation file exists; a corrupt
            // file makes Read throw instead.
            ActivationInformation info = new ActivationInformation();

            // Creates the license directory if it is missing, so this call can throw before any
            // file is checked.
            string filepath = GetActivationFilepath(Path.GetDirectoryName(defaultLicenseFile));
            if (File.Exists(filepath))
            {
                // The boolean from Read is ignored. If the file has no activation element or empty
                // content, the fields keep their constructor values: licenseFile is empty and the
                // rest are zero, false or null.
                info.Read(filepath);
            }
            else
            {
                info.LicenseFile = string.Empty;
                info.ActivationFileTime = 0;
                // Assigning the date after the zero file time means the stored time ends up as
                // today's midnight, not zero.
                info.ActivationDate = DateTime.Today;
                info.ActivationExpired = false;
                info.ActivationKey = string.Empty;
                info.GracePeriod = 0;
            }

            // Only a license path missing from the activation file is replaced, and only by a
            // default file that actually exists.
            if (string.IsNullOrEmpty(info.LicenseFile) && File.Exists(defaultLicenseFile))
            {
                info.LicenseFile = defaultLicenseFile;
            }
            // Find the ActivationKey in the License folder
            if (!string.IsNullOrEmpty(info.LicenseFile))
            {
                // The key file is looked up beside the chosen license file. That directory can
                // differ from the one passed in when the activation file named another license.
                string DefaultActivationFileDirectory = Path.GetDirectoryName(info.LicenseFile);
                string DefaultActivationFile = Path.Combine(DefaultActivationFileDirectory, "ActivationKey");
                if (File.Exists(DefaultActivationFile))
                {
                    string keyOfficialInfoFileContents = File.ReadAllText(DefaultActivationFile);
                    if (!string.IsNullOrEmpty(keyOfficialInfoFileContents))
                    {
                        var keyOfficialInfoFileContentsSplitByDash = keyOfficialInfoFileContents.Split('-');
                        // A key is accepted only if splitting on '-' gives at least five parts.
                        // For example, "A-B-C-D-E" gives 5 and passes, while "A-B-C-D" gives 4 and
                        // keeps the earlier key.
                        if (keyOfficialInfoFileContentsSplitByDash.Length >= 5)
                        {
                            // The whole raw file text is stored, including any trailing whitespace
                            // or line breaks. It is not a part of the split result.
                            info.ActivationKey = File.ReadAllText(DefaultActivationFile);
                        }
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Saves the specified license directory.
        /// </summary>
        /// <param name="licenseDirectory">Name of the license directory.</param>
        public void Save(string licenseDirectory)
        {
            // Serialization and encryption happen before any file work, so a failure here throws
            // directly and is not caught below.
            string details = SaveDetails();
            FileInfo file = new FileInfo(GetActivationFilepath(licenseDirectory));
            try
            {
                bool created;
                string temporary = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                try
                {
                    // The complete XML is written to the temp file first; only a finished file is
                    // copied into the activation path.
                    using (FileStream stream = new FileStream(temporary, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    using (XmlTextWriter xml = new XmlTextWriter(stream, Encoding.UTF8))
                    {
                        xml.WriteStartElement("activation");
                        xml.WriteAttributeString("machine", Environment.MachineName);
                        // The version attribute makes Read choose the AES branch when this file is
                        // read back.
                        xml.WriteAttributeString("encrypted", bool.TrueString);
                        xml.WriteAttributeString(XmlAttributeVersion, CurrentEncryptionVersion.ToString());
                        xml.WriteValue(details);
                        xml.WriteEndElement();
                    }
                    // The mutex is requested as initially owned. created is true only when this
                    // call created it, meaning no other handle to the name was open.
                    using (Mutex mutex = new Mutex(true, "Quick Fields 8 Activation Mutex", out created))
                    {
                        // If the mutex already existed, the copy is skipped without an error and
                        // the old activation file stays in place.
                        if (created)
                        {
                            File.Copy(temporary, file.FullName, true);
                            mutex.ReleaseMutex();
                        }
                    }
                }
                finally { File.Delete(temporary); }
            }
            catch (Exception)
            {
                // Failures are swallowed when an activation file exists that was written within
                // the last 12 hours (0.5 days). Otherwise the original exception is rethrown.
                if (!file.Exists || (DateTime.UtcNow - file.LastWriteTimeUtc) > TimeSpan.FromDays(0.5))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the specified filepath.
        /// </summary>
        /// <param name="filepath">The filepath.</param>
        private bool Read(string filepath)
        {
            try
            {
                string temporary = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                // Set to false only when creating the mutex or copying the file throws. The temp
                // file is then deleted only if it exists.
                bool needToClean = true;
                string readablePath = filepath;
                try
                {
                    DateTime start = DateTime.Now;
                    // Not initially owned. Read waits for the same named mutex that Save uses.
                    using (Mutex mutex = new Mutex(false, "Quick Fields 8 Activation Mutex"))
                    {
                        do
                        {
                            // Polls in 5 ms waits until about 0.25 s have passed. When the mutex
                            // is acquired, the file is copied and the copy is read instead of the
                            // original.
                            if (mutex.WaitOne(5, false))
                            {
                                File.Copy(filepath, temporary, true);
                                mutex.ReleaseMutex();
                                readablePath = temporary;
                                break;
                            }
                        }
                        while (DateTime.Now - start < TimeSpan.FromSeconds(0.25));
                    }
                }
                catch { needToClean = false; }
                try
                {
                    // If the mutex was never acquired, readablePath is still the original file,
                    // which is opened read-only with ReadWrite sharing.
                    using (FileStream stream = new FileStream(readablePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        settings.IgnoreWhitespace = true;
                        settings.IgnoreComments = true;
                        settings.IgnoreProcessingInstructions = true;
                        using (XmlReader reader = XmlReader.Create(stream, settings))
                        {
                            if (reader.ReadToFollowing("activation"))
                            {
                                // Passes 1 as the fallback for a missing version attribute, so
                                // such files take the older TripleDES branch.
                                int version = reader.GetAttributeAsInt32(XmlAttributeVersion, 1);
                                string encryptedDetails = reader.ReadElementContentAsString();
                                if (!string.IsNullOrEmpty(encryptedDetails))
                                {
                                    // Values below 3 use the class key with TripleDES. Version 3
                                    // and above use AES with a null key, matching what SaveDetails
                                    // encrypts.
                                    if (version < CurrentEncryptionVersion)
                                    {
                                        string xml = LfEncryptionProvider.Decrypt(
                                            encryptedDetails,
                                            ActivationCipherKey,
                                            true,
                                            EncryptionAlgorithm.TripleDES,
                                            true,
                                            false);
                                        return ReadDetails(xml, settings);
                                    }
                                    else
                                    {
                                        string xml = LfEncryptionProvider.Decrypt(
                                            encryptedDetails,
                                            null,
                                            true,
                                            EncryptionAlgorithm.AES,
                                            false,
                                            true);
                                        return ReadDetails(xml, settings);
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // File.Delete does not fail on a missing path, so this also covers the case
                    // where no temp copy was made.
                    if (needToClean || File.Exists(temporary))
                    {
                        File.Delete(temporary);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            // Reached when no activation element exists or its content is empty; the instance
            // fields are left unchanged.
            return false;
        }

        /// <summary>
        /// Gets the activation filepath.
        /// </summary>
        /// <param name="licenseDirectory">The license directory.</param>
        /// <returns>Filepath to activation file.</returns>
        private static string GetActivationFilepath(string licenseDirectory)
        {
            // Only IOException is wrapped with the resource message; other failures, such as
            // denied access, pass through unchanged.
            if (!Directory.Exists(licenseDirectory))
            {
                try
                {
                    Directory.CreateDirectory(licenseDirectory);
                }
                catch (IOException e)
                {
                    throw new InvalidOperationException(string.Format(Resource.SettingsDirectoryMustBeCreated, licenseDirectory), e);
                }
            }
            return Path.Combine(licenseDirectory, "activation.xml");
        }

        /// <summary>
        /// Reads the cached data.
        /// </summary>
        /// <param name="xml">The XML data.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>True if details were read</returns>
        private bool ReadDetails(string xml, XmlReaderSettings settings)
        {
            using (StringReader textReader = new StringReader(xml))
            {
                using (XmlReader reader = XmlReader.Create(textReader, settings))
                {
                    if (reader.ReadToFollowing("details"))
                    {
                        // Moves from the details start tag onto its first child. Each
                        // ReadElementContentAs call after this reads one element and moves on to
                        // the next sibling.
                        reader.Read();
                        // The order file, date, expired, key, grace must match SaveDetails. A
                        // missing or reordered element throws here, and Read does not catch it.
                        licenseFile = reader.ReadElementContentAsString();
                        activationFileTime = reader.ReadElementContentAsLong();
                        activationExpired = reader.ReadElementContentAsBoolean();
                        activationKey = reader.ReadElementContentAsString();
                        gracePeriod = reader.ReadElementContentAsInt();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Saves this activation.
        /// </summary>
        private string SaveDetails()
        {
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(textWriter))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartElement("details");
                    writer.WriteElementString("file", licenseFile);
                    writer.WriteElementString("date", activationFileTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    // Lower-cased because bool.ToString gives "True", while XmlReader's boolean
                    // parsing in ReadDetails accepts only the XML forms such as "true".
                    writer.WriteElementString("expired", activationExpired.ToString(System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant());
                    writer.WriteElementString("key", activationKey);
                    // Invariant culture keeps the number formats parseable by
                    // ReadElementContentAsLong and ReadElementContentAsInt on any machine locale.
                    writer.WriteElementString("grace", gracePeriod.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }

                // A null key is passed here, matching the null-key AES branch that Read uses for
                // CurrentEncryptionVersion.
                return LfEncryptionProvider.Encrypt(textWriter.ToString(), null);
            }
        }
    }
}
