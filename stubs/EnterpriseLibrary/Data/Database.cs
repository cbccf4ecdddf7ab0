// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data.Database, the data access block's database.
// 003 only names it as the result of IApplicationConfiguration.CreateDatabase, which nothing implements.
namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public abstract class Database
    {
    }
}
