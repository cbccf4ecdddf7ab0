// Stands in for the repository SDK's reference to a user account (Obnevio.RepositoryAccess.AccountReference).
namespace Obnevio.RepositoryAccess
{
    public class AccountReference
    {
        public AccountReference(string value)
        {
            Value = value;
        }

        /// <summary>The account's identifier (here its name).</summary>
        public string Value { get; private set; }
    }
}
