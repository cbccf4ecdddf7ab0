// Stands in for the batch-processing designer: LFCEHelper. The capture engine stores its password encrypted
// with the engine's key, which is not held here, so DecryptPassword cannot work and says so.
using System;

namespace Obnevio.BatchProcessor
{
    public static class LFCEHelper
    {
        public static string DecryptPassword(string encryptedPassword)
        {
            if (string.IsNullOrEmpty(encryptedPassword))
            {
                return string.Empty;
            }
            throw new NotSupportedException("The capture engine's password key is not available.");
        }
    }
}
