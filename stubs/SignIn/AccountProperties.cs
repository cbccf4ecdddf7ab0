// Stands in for the local agent's account description (Obnevio.WebtoolsAgent.AccountProperties).
namespace Obnevio.WebtoolsAgent
{
    public class AccountProperties
    {
        public string UserName { get; set; }
    }
}
