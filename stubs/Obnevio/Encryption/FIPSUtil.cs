// Stand-in for Obnevio.Encryption.FIPSUtil of the maker's encryption library: only what its callers use (004's
// SessionSaverUtility and this stand-in's LfEncryptionProvider), lifting the FIPS-only policy while a decryption runs.
namespace Obnevio.Encryption
{
    using System;
    using System.Reflection;
    using System.Security.Cryptography;

    /// <summary>
    /// For working with FIPS algorithims.
    /// </summary>
    public static class FIPSUtil
    {
        private static readonly FieldInfo FipsPolicy = typeof(CryptoConfig).GetField("s_fipsAlgorithmPolicy",
            BindingFlags.Static | BindingFlags.NonPublic);

        /// <summary>
        /// Lifts the FIPS-only policy until the returned token is disposed.
        /// </summary>
        public static IDisposable OverrideForDecryptions()
        {
            bool wasEnabled = CryptoConfig.AllowOnlyFipsAlgorithms;
            if (wasEnabled && FipsPolicy != null)
            {
                FipsPolicy.SetValue(null, false);
            }

            return new FIPSToken(wasEnabled);
        }

        private sealed class FIPSToken : IDisposable
        {
            private readonly bool fipsWasEnabled;

            internal FIPSToken(bool fipsWasEnabled)
            {
                this.fipsWasEnabled = fipsWasEnabled;
            }

            public void Dispose()
            {
                if (this.fipsWasEnabled && FipsPolicy != null)
                {
                    FipsPolicy.SetValue(null, true);
                }
            }
        }
    }
}
