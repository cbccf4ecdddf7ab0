using System.Collections.Generic;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Application license wrapper.
    /// </summary>
    public interface IApplicationLicense
    {
        /// <summary>
        /// Gets whether this license is a demo license.
        /// </summary>
        bool IsDemoLicense { get; }

        /// <summary>
        /// Gets whether this license is expired.
        /// </summary>
        bool IsExpired { get; }

        /// <summary>
        /// Gets whether this license is valid (nonexpired and not tampered with).
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Gets whether this license is within grace period.
        /// </summary>
        bool IsGracePeriod { get; }

        /// <summary>
        /// Gets the remaining grace period days.
        /// </summary>
        int GraceDaysLeft { get; }

        /// <summary>
        /// Gets the number of allowed databases.
        /// </summary>
        int? Databases { get; }

        /// <summary>
        /// Gets the connection strings of allowed databases.
        /// </summary>
        IEnumerable<string> Connections { get; }

        /// <summary>
        /// Checks if this license contains the specified feature.
        /// </summary>
        /// <param name="feature">The feature to test for.</param>
        /// <returns>True if the license contains the specified feature; otherwise, false.</returns>
        bool HasFeature(string feature);

        /// <summary>
        /// Validates the license.
        /// </summary>
        void Validate();
    }
}
