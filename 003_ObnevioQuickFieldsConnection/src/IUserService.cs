using Obnevio.QuickFields.Connection.Caching;
using Obnevio.QuickFields.Connection.Models.Application;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Manages the users.
    /// </summary>
    public interface IUserService
    {
        /// <summary>
        /// Obtains a collection of all of the users stored in the user groups table.
        /// </summary>
        /// <returns>Returns a collection of users.</returns>
        [ApplicationCache(CacheKey.Users)]
        IEnumerable<User> GetAllUsers();

        /// <summary>
        /// Obtains a collection of all of the groups stored in the user groups table.
        /// </summary>
        /// <returns>Returns a collection of groups.</returns>
        IEnumerable<User> GetAllGroups();

        /// <summary>
        /// Obtains a user by Id.
        /// </summary>
        /// <param name="userId">The id of the user.</param>
        /// <returns>Returns the user information of the desired user.</returns>
        User GetUser(int userId);

        /// <summary>
        /// Obtains a user by authentication. Sets the user information in the table if the user has been authenticced and doesn't exist.
        /// </summary>
        /// <param name="sid">The sid of the user.</param>
        /// <returns>Returns the user information of the desired user.</returns>
        User GetUser(string sid);

        /// <summary>
        /// Returns a set of all the groups the passed user is a member of, using QFUserGroups and the domain groups token.
        /// </summary>
        /// <param name="user">The user whose groups to find.</param>
        /// <param name="domainGroups">The set of group ids the user is a member of top level (in the repository or the domain).</param>
        /// <returns>A set of User's that the user is a member of.</returns>
        IEnumerable<User> GetUserGroups(User user, IEnumerable<int> domainGroups);


        /// <summary>
        /// Adds a given user to the user groups table.
        /// </summary>
        /// <param name="user">The user to be added.</param>
        /// <returns>Returns the newly added user.</returns>
        [ApplicationCache(CacheKey.Users, true)]
        User AddUser(User user);

        /// <summary>
        /// Updates a given user's information.
        /// </summary>
        /// <param name="user">The user's information to be updated.</param>
        /// <returns>Returns the status of the user (Success, NotFound, or Error).</returns>
        [ApplicationCache(CacheKey.Users, true)]
        AppStatus UpdateUser(User user);

        /// <summary>
        /// Deletes a user by Id from the user groups table.
        /// </summary>
        /// <param name="userId">The id of the user.</param>
        /// <returns>Returns the status of the user (Success, NotFound, or Error).</returns>
        [ApplicationCache(CacheKey.Users, true)]
        AppStatus DeleteUser(int userId);

        /// <summary>
        /// Obtains the access rights of the passed user.
        /// </summary>
        /// <param name="userId">The id of the user.</param>
        /// <returns>Returns the rights the user has.</returns>
        IEnumerable<AccessRight> GetUserAccessRights(int userId);

        /// <summary>
        /// Returns the effective rights a user has over an object.
        /// Joins the access rights applied directly to the user's SID with those applied to groups he is a member of.
        /// </summary>
        /// <param name="user">The user to check.</param>
        /// <param name="domainGroups">The user's list of group string id from the auth token.</param>
        /// <param name="objectId">The id of the object to look up.</param>
        /// <returns>Return the list of diferent access rights the user has over the object.</returns>
        IEnumerable<AccessRight> GetUserEffectiveRights(User user, IEnumerable<int> domainGroups, int objectId);

        /// <summary>
        /// Returns a boolean value indicating whether the user has the passed privilege, which may be an ored list of privileges.
        /// Uses directly assigned privileges or a privilege they inherited from QF groups.
        /// Administrator over-rides any privilege.
        /// </summary>
        /// <param name="sid">The user's string id from the auth token.</param>
        /// <param name="qfGroups">The user's list of group string id from the auth token.</param>
        /// <param name="privileges">The desired privilege(s).</param>
        /// <returns>True if the user has the passed privilege(s).</returns>
        bool HasPrivilege(string sid, IEnumerable<int> qfGroups, QuickFieldsPrivileges privileges);
    }
}
