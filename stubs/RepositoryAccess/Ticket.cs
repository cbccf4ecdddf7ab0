// Stands in for the repository SDK's single sign-on ticket (Obnevio.RepositoryAccess.Ticket): a SAML assertion
// whose NameID is the user.
using System.Xml.Linq;
using System.Linq;

namespace Obnevio.RepositoryAccess
{
    public class Ticket
    {
        public Ticket(string samlAssertion)
        {
            try
            {
                UserName = XElement.Parse(samlAssertion).DescendantsAndSelf().FirstOrDefault(e => e.Name.LocalName == "NameID")?.Value;
            }
            catch (System.Xml.XmlException)
            {
                UserName = null;
            }
        }

        internal string UserName { get; private set; }
    }
}
