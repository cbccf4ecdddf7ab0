// Stands in for the maker's database lookup library: Obnevio.Project.Data.Runtime, which runs a
// lookup against a data source through ADO.NET and returns the first matching row.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Xml;
using Obnevio.Collections;

namespace Obnevio.Project.Data.Runtime
{
    /// <summary>
    /// Where a lookup reads from: an ADO.NET provider (its DbProviderFactories invariant name) and
    /// a connection string. XML form:
    /// &lt;SourceInformation Provider="Mono.Data.Sqlite"&gt;&lt;ConnectionString&gt;...&lt;/ConnectionString&gt;&lt;/SourceInformation&gt;
    /// </summary>
    public class SourceInformation
    {
        public string Provider { get; set; }

        public string ConnectionString { get; set; }

        /// <summary>
        /// Reads the SourceInformation element the reader is on and leaves the reader after it.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            Provider = reader.GetAttribute("Provider");
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.Read();
            while (reader.NodeType == XmlNodeType.Element)
            {
                if (reader.Name == "ConnectionString")
                {
                    ConnectionString = reader.ReadElementContentAsString();
                }
                else
                {
                    reader.Skip();
                }
            }
            reader.ReadEndElement();
        }
    }

    /// <summary>
    /// A value could not be compared with the column's data (for example text against a number).
    /// </summary>
    [Serializable]
    public class DataTypeMismatchException : Exception
    {
        public DataTypeMismatchException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Runs lookups on one data source: CreateAdapter opens the connection, InitializeCommand builds
    /// the query from the criteria (values always as parameters), ExecuteFirstResult reads the
    /// first row as (column, value) pairs.
    /// </summary>
    public class Adapter : IDisposable
    {
        private readonly SourceInformation source;
        private DbProviderFactory factory;
        private DbConnection connection;
        private DbCommand command;

        public Adapter(SourceInformation source)
        {
            this.source = source;
        }

        public void CreateAdapter()
        {
            factory = DbProviderFactories.GetFactory(source.Provider);
            connection = factory.CreateConnection();
            connection.ConnectionString = source.ConnectionString;
            connection.Open();
        }

        public void InitializeCommand(Criteria criteria)
        {
            command = connection.CreateCommand();
            if (criteria.HasCustomQuery)
            {
                command.CommandText = criteria.CustomQuery;
                foreach (InputParameter parameter in criteria.CustomCriteriaParameters)
                {
                    AddParameter(parameter.Name, parameter.Value);
                }
                return;
            }

            StringBuilder sql = new StringBuilder("SELECT * FROM ").Append(Quote(criteria.Table.Name));
            for (int i = 0; i < criteria.Count; i++)
            {
                string name = "p" + i.ToString(CultureInfo.InvariantCulture);
                sql.Append(i == 0 ? " WHERE " : " AND ").Append(Quote(criteria[i].Column.Name)).Append(" = @").Append(name);
                AddParameter(name, criteria[i].Value);
            }
            command.CommandText = sql.ToString();
        }

        /// <summary>
        /// The first row of the result, or null when there is none.
        /// </summary>
        public List<Pair<string, string>> ExecuteFirstResult()
        {
            try
            {
                using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (!reader.Read())
                    {
                        return null;
                    }
                    var row = new List<Pair<string, string>>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        object value = reader.GetValue(i);
                        row.Add(new Pair<string, string>(reader.GetName(i), value is DBNull ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture)));
                    }
                    return row;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                throw new DataTypeMismatchException(e.Message, e);
            }
        }

        public void Dispose()
        {
            command?.Dispose();
            connection?.Dispose();
        }

        private void AddParameter(string name, string value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = "@" + name;
            parameter.Value = (object)value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }
    }
}
