/*
 * Writes a throwaway licence file into a temporary folder that is unique to each test class
 * instance. It then checks that reading the file is refused, and that activation state saved
 * beside it is stored unreadably but reads back intact. Dispose removes the folder and everything
 * in it.
 */
namespace Obnevio.QuickFields.Tests.Connection
{
    using System;
    using LicenseException = System.ComponentModel.LicenseException;
    using System.IO;
    using Obnevio.QuickFields.Connection;
    using Xunit;

    /// <summary>
    /// Licence and activation check (QFApplicationLicense, ActivationInformation). It stays in force: the
    /// licence library stand-in can't verify a signature, so it refuses every licence file it reads.
    /// </summary>
    public class LicenseTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so parallel test instances never
        /// share a folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "qf-license-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// CreateDirectory does nothing if the folder already exists, and a second call overwrites
        /// the same QuickFields.lic.
        /// </summary>
        private string WriteLicense(string version, string features = "")
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "QuickFields.lic");
            File.WriteAllText(path, "<License><Application ProductID='7' Version='" + version + "' Databases='2'>" + features +
                "<Connection>Server=s;Database=d</Connection></Application></License>");
            return path;
        }

        [Fact]
        public void EveryLicenceFileIsRefusedWhenItIsRead()
        {
            string path = WriteLicense("11.0", "<Feature>Barcode</Feature>");

            // The exception carries a fixed message rather than details of the file.
            var error = Assert.Throws<LicenseException>(() => new QFApplicationLicense(path, 7));

            Assert.Equal("Licensing Error: License data was unreadable.", error.Message);
            // A missing file fails earlier and with a different exception than an unreadable one.
            Assert.Throws<FileNotFoundException>(() => new QFApplicationLicense(Path.Combine(folder, "missing.lic"), 7));
        }

        [Fact]
        public void ActivationStateIsSavedEncryptedAndReadBack()
        {
            string path = WriteLicense("11.0");
            var activation = ActivationInformation.ReadActivationInformation(path);
            activation.GracePeriod = 4;
            activation.ActivationExpired = true;

            // Writes activation.xml into the given folder.
            activation.Save(folder);

            // No plain "<grace>" element appears, so the saved values are not written as readable
            // XML.
            Assert.DoesNotContain("<grace>", File.ReadAllText(Path.Combine(folder, "activation.xml")));
            // Reading with the licence path finds the saved file beside it and restores every
            // value.
            var read = ActivationInformation.ReadActivationInformation(path);
            Assert.Equal(4, read.GracePeriod);
            Assert.True(read.ActivationExpired);
            Assert.Equal(path, read.LicenseFile);
        }

        public void Dispose()
        {
            // Directory.Delete throws on a missing folder, and its true argument removes the files
            // inside.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
