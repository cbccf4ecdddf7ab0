using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace Obnevio.QuickFields.Agent.Helpers
{
  /// <summary>
  /// Static class to provide access to FIPS properties.
  /// </summary>
  [SuppressMessage("Microsoft.Concurrency", "CA8001:AvoidCodeWithUnclearSynchronizationContract", Justification = "This needs to be changed, but I'm not sure what it entails.")]
  internal static class FIPSUtil
  {
    static ReaderWriterLockSlim fipsLock = new ReaderWriterLockSlim();

    /// <summary>
    /// Indicates whether the machine is FIPSEnabled.
    /// </summary>
    public static bool IsFipsEnabled
    {
      get { return CryptoConfig.AllowOnlyFipsAlgorithms; }
    }

    static bool? fipsOverride;

    /// <summary>
    /// Indicates if the registry has an override.
    /// </summary>
    public static bool? IsFipsOverriden
    {
      get { return fipsOverride; }
    }

    /// <summary>
    /// Override value to be set in runtime for decryption; a true value indicates fips will be disabled during decryption
    /// </summary>
    public static bool? OverrideForDecryption { get; set; }

    /// <summary>
    /// Sets the location of the fips key.
    /// </summary>
    public static string FIPSKeyPath { get; set; }

    /// <summary>
    /// Checks if the FIPS override is set on this machine and sets the variable accordingly.
    /// </summary>
    static internal void CheckFipsOverride()
    {
      // The registry is read once per process only when the key exists. A missing key leaves
      // fipsOverride null, so the next call reads it again.
      if (!fipsOverride.HasValue)
      {
        try
        {
          string fipsKeyPath;
          if (String.IsNullOrEmpty(FIPSKeyPath))
          {
            fipsKeyPath = @"Software\Obnevio\Fips";
          }
          else
          {
            fipsKeyPath = FIPSKeyPath;
          }

          using (RegistryKey registry = Registry.LocalMachine.OpenSubKey(fipsKeyPath, false))
          {
            if (registry != null)
            {
              // A missing FIPSOverride defaults to off and a missing OverrideForDecryption
              // defaults to on. A value that is not a DWORD makes the cast throw.
              int value = (int)registry.GetValue("FIPSOverride", 0);
              fipsOverride = value != 0;
              // This relaxes the policy for the rest of the process, outside any token, so no
              // dispose restores it.
              if (fipsOverride.Value)
              {
                ApplyFipsOverride();
              }
              value = (int)registry.GetValue("OverrideForDecryption", 1);
              OverrideForDecryption = value != 0;
            }
            else
            {
              // Without the key, decryption still relaxes FIPS by default.
              OverrideForDecryption = true;
            }
          }
        }
        catch (Exception)
        {
          throw;
        }
      }
    }

    /// <summary>
    /// Immediately overrides FIPS settings for decryption
    /// </summary>
    internal static FIPSToken OverrideForDecryptions()
    {
      // The exclusive lock stays held until the returned token is disposed. Only one caller at a
      // time runs with the relaxed policy, and callers must dispose the token.
      WriteLock fipsLock = new WriteLock(FIPSUtil.fipsLock); // gets an exclusive write lock on the fipsLock
      try
      {
        CheckFipsOverride();

        // encapsulate the fips state for the thread local instance
        bool fipsWasEnabled = IsFipsEnabled;

        // The state was captured before relaxing, so the token turns enforcement back on only if
        // it was on to begin with.
        if (OverrideForDecryption.GetValueOrDefault())
        {
          ApplyFipsOverride();
        }
        return new FIPSToken(fipsWasEnabled, fipsLock);
      }
      catch
      {
        // ensure that a lock isn't held in the event of an error
        fipsLock.Dispose();
        throw;
      }
    }
    /// <summary>
    /// Method exposes the fips token to revert back to fips value on encryption
    /// </summary>
    internal sealed class FIPSToken : IDisposable
    {
      private bool fipsWasEnabled;
      private WriteLock writeLock;
      internal FIPSToken(bool fipsWasEnabled, WriteLock writeLock)
      {
        this.fipsWasEnabled = fipsWasEnabled;
        this.writeLock = writeLock;
      }
      public void Dispose()
      {
        // Restore before releasing the lock, so the next holder starts from the original policy.
        if (fipsWasEnabled)
        {
          FIPSUtil.EnableFips();
        }
        writeLock.Dispose();
        GC.SuppressFinalize(this);
      }
    }
    static void ApplyFipsOverride()
    {
      if (IsFipsEnabled)
      {
        // Sets CryptoConfig's private cached policy flag by reflection. If the field is absent on
        // this runtime, the policy is left as it is.
        FieldInfo fi = typeof(CryptoConfig).GetField("s_fipsAlgorithmPolicy", BindingFlags.NonPublic | BindingFlags.Static);
        if (fi != null)
          fi.SetValue(null, false);
      }
    }

    static void EnableFips()
    {
      if (!IsFipsEnabled)
      {
        FieldInfo fi = typeof(CryptoConfig).GetField("s_fipsAlgorithmPolicy", BindingFlags.NonPublic | BindingFlags.Static);
        if (fi != null)
          fi.SetValue(null, true);
      }
    }
  }
}
