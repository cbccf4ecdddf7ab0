namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Manages assessing configuration settings.
    /// </summary>
    public interface IWebApiConfiguration
    {
        /// <summary>
        /// Obtains the value for a given setting name.
        /// </summary>
        /// <param name="name">The setting name.</param>
        /// <returns>The data value of the setting.</returns>
        string GetSetting(string name);

        /// <summary>
        /// Obtains the value for a given setting name, converted to an int.
        /// If it can't be converted, null is returned.
        /// </summary>
        /// <param name="name">The setting name.</param>
        /// <returns>The data value of the setting, converted to an int or null.</returns>
        int? GetSettingAsInt(string name);

        /// <summary>
        /// Obtains the web api's URI based on configuration settings, or defaults to one set in the web.config.
        /// </summary>
        /// <returns>The URI of the web engine being used.</returns>
        string GetUri();

        /// <summary>
        /// Obtains the connection string based on the configuration settings.
        /// </summary>
        /// <returns>The connection string.</returns>
        string GetOrigin();

        /// <summary>
        /// Obtains the configured Directory Service connection string.
        /// </summary>
        /// <returns>The connection string being used.</returns>
        string GetDirectoryServiceConnectionString();

        /// <summary>
        /// Indicates whether application caching is enabled or not.
        /// </summary>
        bool EnableApplicationCaching { get; }

        /// <summary>
        /// Indicates whether Enterprise Library Logging is used for debugging.
        /// </summary>
        bool EnableApplicationLogging { get; }

    }
}
