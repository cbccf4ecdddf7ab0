namespace Obnevio.QuickFields.Tests.Connection
{
    using System;
    using LicenseException = System.ComponentModel.LicenseException;
    using System.IO;
    using Obnevio.QuickFields.Connection;
    using Xunit;

    /// <summary>
    /// C11: licence and activation check (QFApplicationLicense, ActivationInformation). It stays in force: the
    /// licence library stand-in can't verify a signature, so no licence is ever valid.
    /// </summary>
    public class LicenseTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "qf-license-" + Guid.NewGuid().ToString("N"));

        private string WriteLicense(string version, string features = "")
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "QuickFields.lic");
            File.WriteAllText(path, "<License><Application ProductID='7' Version='" + version + "' Databases='2'>" + features +
                "<Connection>Server=s;Database=d</Connection></Application></License>");
            return path;
        }

        [Fact]
        public void ValidateRefusesTheLicenceAndSavesTheActivationState()
        {
            var license = new QFApplicationLicense(WriteLicense("11.0", "<Feature>Barcode</Feature>"), 7);

            var error = Assert.Throws<LicenseException>(() => license.Validate());

            Assert.Equal("Licensing Error: License data was unreadable.", error.Message);
            Assert.False(license.IsValid);
            Assert.False(license.IsGracePeriod);
            Assert.True(license.HasFeature("Barcode"));
            Assert.Equal(2, license.Databases);
            Assert.True(File.Exists(Path.Combine(folder, "activation.xml")));
        }

        [Fact]
        public void ActivationStateIsSavedEncryptedAndReadBack()
        {
            string path = WriteLicense("11.0");
            var activation = ActivationInformation.ReadActivationInformation(path);
            activation.GracePeriod = 4;
            activation.ActivationExpired = true;

            activation.Save(folder);

            Assert.DoesNotContain("<grace>", File.ReadAllText(Path.Combine(folder, "activation.xml")));
            var read = ActivationInformation.ReadActivationInformation(path);
            Assert.Equal(4, read.GracePeriod);
            Assert.True(read.ActivationExpired);
            Assert.Equal(path, read.LicenseFile);
        }

        [Fact]
        public void OldVersionsAndUnknownProductsAreRefused()
        {
            string path = WriteLicense("10.2", "<Feature>Demo</Feature>");

            var old = new QFApplicationLicense(path, 7);
            Assert.True(old.IsDemoLicense);
            Assert.Throws<LicenseException>(() => old.Validate());
            Assert.Throws<ArgumentOutOfRangeException>(() => new QFApplicationLicense(path, 8));
            Assert.Throws<FileNotFoundException>(() => new QFApplicationLicense(Path.Combine(folder, "missing.lic"), 7));
        }

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
