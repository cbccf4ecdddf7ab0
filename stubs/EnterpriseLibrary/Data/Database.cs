// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data.Database: a database named by a connection string.
namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    using System.Data.Common;

    public abstract class Database
    {
        protected Database(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }

        public abstract DbConnection CreateConnection();
    }
}
