/*
 * Sign-in methods stored as short codes; None is the only one of the five without a display name.
 */
namespace Obnevio.QuickFields.Connection
{
    public enum AuthenticationType : short
    {
        None = 0,
        [QFDisplayNameAttribute("Obnevio")] Obnevio = 1,
        [QFDisplayNameAttribute("Active Directory")] ActiveDirectory = 2,
        [QFDisplayNameAttribute("LDAP")] LDAP = 3,
        [QFDisplayNameAttribute("SAML")] SAML = 4
    }
}
