namespace Obnevio.QuickFields.Connection.Utilities
{
    using System;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Threading;

    /// <summary>
    /// For working with FIPS algorithims.
    /// </summary>
    internal static class FIPSUtil
    {
        /// <summary>
        /// Prevents multithread conflicts with the global FIPS policy.
        /// </summary>
        private static ReaderWriterLockSlim fipsLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Gets an indication of whether FIPS algorithms are enabled.
        /// This property is a public access path to the hidden FIPS flag in the CryptoConfig class.
        /// </summary>
        public static bool IsFipsEnabled
        {
            get
            {
                // Reflects the current policy, including any override applied below.
                return CryptoConfig.AllowOnlyFipsAlgorithms;
            }
        }

        /// <summary>
        /// Gets the setting of the FIPS override flag.
        /// </summary>
        public static bool? IsFipsOverriden
        {
            get
            {
                // Stays null until a registry read has found the key.
                return fipsOverride;
            }
        }

        /// <summary>
        /// Gets the flag that controls whether or not to allow FIPS Decryption.
        /// </summary>
        public static bool? OverrideForDecryption { get; set; }

        /// <summary>
        /// Gets/sets the path in the registry to look for FIPS settings. 
        /// </summary>
        public static string FIPSKeyPath { get; set; }

        /// <summary>
        /// Checks the registry for the policy override.
        /// </summary>
        internal static void CheckFipsOverride()
        {
            // The registry is read at most once after the key is found. When the key is absent or
            // the read throws, fipsOverride stays null and the next call reads again.
            if (fipsOverride == null)
            {
                try
                {
                    // Read from HKEY_LOCAL_MACHINE. An empty FIPSKeyPath falls back to the default
                    // path.
                    string keyPath = string.IsNullOrEmpty(FIPSKeyPath) ? "Software\\Obnevio\\Fips" : FIPSKeyPath;
                    using (Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath, false))
                    {
                        if (registryKey != null)
                        {
                            // Absent values read as defaults: FIPSOverride 0 (off) and
                            // OverrideForDecryption 1 (on). A value not stored as a DWORD fails
                            // the cast and lands in the catch.
                            int fipsOverrideValue = (int)registryKey.GetValue("FIPSOverride", (int)0);
                            fipsOverride = (fipsOverrideValue == 0) ? false : true;
                            if (fipsOverride == true)
                            {
                                // Turns the policy off for the whole AppDomain, with no token to
                                // restore it.
                                ApplyFipsOverride();
                            }

                            fipsOverrideValue = (int)registryKey.GetValue("OverrideForDecryption", (int)1);
                            OverrideForDecryption = (fipsOverrideValue == 0) ? false : true;
                        }
                        else
                        {
                            // Without the key, the decryption override is on.
                            OverrideForDecryption = true;
                        }
                    }
                }
                catch (Exception)
                {
                    // the user did not have permissions to access this registry value.
                }
            }
        }

        /// <summary>
        /// Stores the state of FIPS compliance on the system.
        /// We type it "bool?" so it can differeniate between two situations:
        ///   null: We have yet to check the FIPSOverride flag in the registry
        ///   false: FIPSOverride flag is false or altered registry permissions 
        /// </summary>
        private static bool? fipsOverride = null;

        /// <summary>
        /// Number of tokens not yet disposed, guarded by fipsLock.
        /// </summary>
        private static int activeTokens = 0;

        /// <summary>
        /// Set when a disposed token had captured FIPS as on, guarded by fipsLock.
        /// </summary>
        private static bool restorePending = false;

        /// <summary>
        /// This wrapper object is a trick for restoring the FIPS policy.
        /// </summary>
        internal sealed class FIPSToken : IDisposable
        {
            private bool fipsWasEnabled;

            private bool disposed;

            private ReaderWriterLockSlim writeLock;

            internal FIPSToken(bool fipsWasEnabled, ReaderWriterLockSlim writeLock)
            {
                this.fipsWasEnabled = fipsWasEnabled;
                this.writeLock = writeLock;
            }

            /// <summary>
            /// Restores the cached FIPS access control policy if it was altered.
            /// This function is useful for thread safety concurrency issues.
            /// </summary>
            public void Dispose()
            {
                // Restores FIPS once the last outstanding token is disposed, and only when some
                // token captured it as on; otherwise the policy is left as found.
                this.writeLock.EnterWriteLock();
                try
                {
                    if (!this.disposed)
                    {
                        this.disposed = true;
                        activeTokens--;
                        if (this.fipsWasEnabled)
                        {
                            restorePending = true;
                        }

                        if (activeTokens == 0 && restorePending)
                        {
                            restorePending = false;
                            EnableFips();
                        }
                    }
                }
                finally
                {
                    this.writeLock.ExitWriteLock();
                }

                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// For bypassing FIPS restrictions. Checks the FIPSOverride registry
        /// key and will bypass FIPS restrictions if the key is present and non-zero.
        /// </summary>
        internal static FIPSToken OverrideForDecryptions()
        {
            // The write lock serialises the registry check and the switch. It is released before
            // the token is used; the token's Dispose takes it again itself.
            fipsLock.EnterWriteLock();
            try
            {
                // Cached the registry key lookup
                CheckFipsOverride();

                // Captured after CheckFipsOverride. When FIPSOverride is set, that call has
                // already turned FIPS off, so the captured state is false and the token leaves
                // FIPS off.
                bool AllowOnlyFipsAlgorithmsWasEnabled = CryptoConfig.AllowOnlyFipsAlgorithms;
                // In most cases the recurring runtime when the "if" clause is evaluted is
                // when were not enforcing FIPS (so the is no bypass to be enforce).
                if (OverrideForDecryption == true)
                {
                    ApplyFipsOverride();
                }

                // Dispose the token, e.g. in a using block; FIPS is restored when it was on before
                // the call and no other token is outstanding.
                activeTokens++;
                return new FIPSToken(AllowOnlyFipsAlgorithmsWasEnabled, fipsLock);
            }
            catch
            {
                throw;
            }
            finally
            {
                fipsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Uses reflection to overcome the CryptoConfig.AllowOnlyFips feature.
        /// When enabled, this AllowOnlyFips prevents the HealthMonitoring class
        /// from using FIPS incompliant algorithims, so we need to avoid setting
        /// this value temporarily.
        /// </summary>
        private static void ApplyFipsOverride()
        {
            // AllowOnlyFipsAlgorithms has no setter, so the private static field behind it is
            // written by reflection, which affects every thread in the AppDomain. If the field is
            // not found, the policy stays unchanged and no error is raised.
            if (CryptoConfig.AllowOnlyFipsAlgorithms)
            {
                // override the context, as the key is stored in the registry.
                FieldInfo fieldInfo = typeof(CryptoConfig).GetField("s_fipsAlgorithmPolicy",
                    BindingFlags.Static | BindingFlags.NonPublic);
                if (fieldInfo != null)
                {
                    fieldInfo.SetValue(null, false);
                }
            }
        }

        private static void EnableFips()
        {
            // Mirror of ApplyFipsOverride: the field is set back to true only when the policy is
            // currently off.
            if (!CryptoConfig.AllowOnlyFipsAlgorithms)
            {
                // override the context, as the key is stored in the registry.
                FieldInfo fieldInfo = typeof(CryptoConfig).GetField("s_fipsAlgorithmPolicy",
                    BindingFlags.Static | BindingFlags.NonPublic);
                if (fieldInfo != null)
                {
                    fieldInfo.SetValue(null, true);
                }
            }
        }
    }
}
