using Obnevio.QuickFields.Connection;

namespace Obnevio.QuickFields.BriviZo
{
    /// <summary>
    /// Repository connection helpers of the client.
    /// </summary>
    public static class LFUtil
    {
        /// <summary>
        /// The repository connection string (Server=;Database=;User=;Password=;…) of a document class's connection
        /// profile, as BriviZo.CreateConnection reads it.
        /// </summary>
        public static string BuildLFConnectionString(ConnectionStringParts connectionProfile)
        {
            return Util.ConvertSecureStringToString(connectionProfile.ToSecureString());
        }
    }
}
