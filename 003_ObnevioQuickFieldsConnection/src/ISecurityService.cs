namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// The security service interface.
    /// </summary>
    public interface ISecurityService
    {
        /// <summary>
        /// Authenticates using the specified user.
        /// </summary>
        /// <param name="user">The current user's username.</param>
        /// <param name="password">The current user's password.</param>
        /// <param name="authenticationType">Type of the authentication.</param>
        /// <returns>The authenticated session token.</returns>
        string Authenticate(string user, string password, int authenticationType);

        /// <summary>
        /// Gets the authorization.
        /// </summary>
        /// <param name="userSid">The current user's SID.</param>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <returns><see cref="ObjectAccessRights"/>.</returns>
        ObjectAccessRights GetAuthorization(string userSid, int objectId, ObjectType objectType);

        /// <summary>
        /// Gets the item authorization.
        /// </summary>
        /// <param name="userSid">The current user's SID.</param>
        /// <param name="itemId">The item identifier.</param>
        /// <returns><see cref="ObjectAccessRights"/>.</returns>
        ObjectAccessRights GetItemAuthorization(string userSid, int itemId);
    }
}
