using Obnevio.QuickFields.Connection.Models.Application;
using System.Collections.Generic;


namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Manages settings.
    /// </summary>
    public interface ISettingsService
    {
        /// <summary>
        /// Obtains a user setting by user id.
        /// </summary>
        /// <param name="userId">The Id of the user to be obtained.</param>
        /// <param name="settingName">The name of the setting to be obtained.</param>
        /// <returns>Returns the desired setting.</returns>
        Settings GetUserSetting(int userId, string settingName);

        /// <summary>
        /// Obtains a user setting by user sid.
        /// </summary>
        /// <param name="sid">The sid of the user to be obtained.</param>
        /// <param name="settingName">The name of the setting to be obtained.</param>
        /// <returns>Returns the desired setting.</returns>
        Settings GetUserSetting(string sid, string settingName);

        /// <summary>
        /// Obtains all user settings by user id.
        /// </summary>
        /// <param name="userId">The id of the user.</param>
        /// <returns>Returns a collection of settings.</returns>
        IEnumerable<Settings> GetAllUserSettingsInfo(int userId);

        /// <summary>
        /// Obtains all user settings by user sid.
        /// </summary>
        /// <param name="sid">The sid of the user.</param>
        /// <returns>Returns a collection of settings.</returns>
        IEnumerable<Settings> GetAllUserSettingsInfo(string sid);

        /// <summary>
        /// Adds a user setting using a user id.
        /// </summary>
        /// <param name="settings">The setting to be created.</param>
        /// <returns>Returns the newly added setting.</returns>
        Settings AddUserSetting(Settings settings);

        /// <summary>
        /// Adds a user setting using a user sid.
        /// </summary>
        /// <param name="sid">The sid of the user.</param>
        /// <param name="settings">The setting to be created.</param>
        /// <returns>Returns the newly added setting.</returns>
        Settings AddUserSetting(string sid, Settings settings);

        /// <summary>
        /// Updates user settings by user id.
        /// </summary>
        /// <param name="settings">The setting to be updated.</param>
        /// <returns>Returns true if successful.</returns>
        bool UpdateUserSetting(Settings settings);

        /// <summary>
        /// Updates user setting by user sid.
        /// </summary>
        /// <param name="sid">The sid of the user.</param>
        /// <param name="settings">The setting to be updated.</param>
        /// <returns>Returns true if successful</returns>
        bool UpdateUserSetting(string sid, Settings settings);

        /// <summary>
        /// Deletes a user setting by user id.
        /// </summary>
        /// <param name="userId">The id of the user.</param>
        /// <param name="settingName">The name of the setting to be deleted.</param>
        /// <returns>Returns true if successful.</returns>
        bool DeleteUserSetting(int userId, string settingName);

        /// <summary>
        /// Deletes a user setting by user name.
        /// </summary>
        /// <param name="sid">The sid of the user.</param>
        /// <param name="settingName">The name of the setting to be deleted.</param>
        /// <returns>Returns true if successful.</returns>
        bool DeleteUserSetting(string sid, string settingName);
    }
}
