/*
 * Checks the TestInvoice class's field processes, a lookup and a verification, against a fresh
 * SQLite file seeded with customers 1001 and 2002. RevisionProcesses creates and seeds that file
 * through Execute, loads the process XML from the test output folder and puts the file's
 * connection string into it. A test builds a ProcessingClient over that XML, then calls
 * CreatedDocument, which fills the key field and publishes DocumentCreatedEvent. The tests read
 * field values, verification flags, the client log and the stored copy right after that call
 * returns, so they rely on the processes running during Publish.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Unity;
using Xunit;

namespace Obnevio.QuickFields.Tests.Processing
{
    /// <summary>
    /// Field processes over a SQLite database (Mono.Data.Sqlite over libsqlite3): customers 1001 Acme/Berlin
    /// and 2002 Bolt/Oslo; only 2002 is approved.
    /// </summary>
    public class FieldProcessingTests
    {
        /// <summary>
        /// Each call runs RevisionProcesses again, so every test gets its own database file and no
        /// test sees another's rows.
        /// </summary>
        private static ProcessingClient CreateClient()
        {
            return new ProcessingClient(ProcessingClient.Class("TestInvoice", RevisionProcesses()));
        }

        /// <summary>The field processes (RevisionProcesses XML) over a new database.</summary>
        internal static string RevisionProcesses()
        {
            // The GUID in the file name keeps parallel tests apart; the folder is created first
            // because the connection cannot open a file in a directory that does not exist.
            string database = Path.Combine(Path.GetTempPath(), "qf-processing-tests", Guid.NewGuid().ToString("N") + ".db");
            Directory.CreateDirectory(Path.GetDirectoryName(database));
            // The same string is later written into the XML, so the processes open exactly the
            // file seeded here.
            string connectionString = "Data Source=" + database + ";Version=3";
            // The provider is resolved by its invariant name, so Mono.Data.Sqlite must be
            // registered for the test run or this call throws.
            DbProviderFactory factory = DbProviderFactories.GetFactory("Mono.Data.Sqlite");
            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = connectionString;
                // Opening the connection creates the empty database file; the tables are created
                // next, in this order.
                connection.Open();
                Execute(connection, "CREATE TABLE Customers (Number INTEGER, Name TEXT, City TEXT)");
                Execute(connection, "CREATE TABLE Approved (Number INTEGER)");
                // Customer 1001 gets a row but no approval, while 2002 gets both; a number such as
                // 9999 has neither, which the Theory below relies on.
                Execute(connection, "INSERT INTO Customers VALUES (@n, @name, @city)", 1001, "Acme", "Berlin");
                Execute(connection, "INSERT INTO Customers VALUES (@n, @name, @city)", 2002, "Bolt", "Oslo");
                Execute(connection, "INSERT INTO Approved VALUES (@n)", 2002);
            }

            // The XML has to be copied to the output folder under Processing/Data; Replace fills
            // every {ConnectionString} placeholder, not only the first.
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Processing", "Data", "RevisionProcesses.xml"))
                .Replace("{ConnectionString}", connectionString);
        }

        private static void Execute(DbConnection connection, string sql, params object[] values)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                string[] names = { "@n", "@name", "@city" };
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = names[i];
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The document takes the client's current batch ID, so the client must exist first. The
        /// class name must match the "TestInvoice" class the client was built with, or no process
        /// applies. Customer is set as a one-element list, and CustomerName is set to "old" so the
        /// tests can see the lookup overwrite or clear it.
        /// </summary>
        private static Document CreatedDocument(ProcessingClient client, string customer)
        {
            Document document = Document.CreateDocument(client.Batches.CurrentBatchID, Guid.NewGuid().ToString());
            document.DocumentClassConfiguration = new ConfigurationItem { Name = "TestInvoice" };
            document.SetFieldValue("Customer", new List<object> { customer });
            document.SetFieldValue("CustomerName", "old");
            client.Events.GetEvent<DocumentCreatedEvent>().Publish(new DocumentCreatedEventArgs(document, false));
            return document;
        }

        // A created document's lookup fills fields from the matching row; the verification flags the field.
        [Fact]
        public void LookupFillsFieldsAndVerificationFlagsTheField()
        {
            ProcessingClient client = CreateClient();

            Document document = CreatedDocument(client, "1001");

            // City holds the city column followed by the customer number in parentheses, so for
            // 1001 the output template yields "Berlin (1001)".
            Assert.Equal("Acme", document.GetFieldValue("CustomerName"));
            Assert.Equal("Berlin (1001)", document.GetFieldValue("City"));
            Assert.True(document.Fields.Single(f => f.Name == "CustomerName").IsVerified);
            // Customer 1001 has no row in Approved, so the verification leaves Customer unverified
            // and writes this exact message to the log.
            Assert.False(document.Fields.Single(f => f.Name == "Customer").IsVerified);
            Assert.Contains(client.Log, m => m.Message == "The field Customer could not be verified.");
            // LoadStored reads the document back, which shows the lookup result was saved and not
            // only set in memory.
            Assert.Equal("Acme", client.LoadStored(document).GetFieldValue("CustomerName"));
        }

        // A customer with no row: the lookup clears the output field that held a value; an approved one stays verified.
        [Theory]
        [InlineData("9999", "", false)]
        [InlineData("2002", "Bolt", true)]
        public void LookupWithoutMatchClearsAndApprovedCustomerStaysVerified(string customer, string name, bool verified)
        {
            ProcessingClient client = CreateClient();

            Document document = CreatedDocument(client, customer);

            // For 9999 the lookup finds no row and CustomerName goes from "old" to empty, with
            // Customer unverified; for 2002 the name is filled and the approval check marks
            // Customer verified.
            Assert.Equal(name, document.GetFieldValue("CustomerName"));
            Assert.Equal(verified, document.Fields.Single(f => f.Name == "Customer").IsVerified);
        }

        // An output field stored without a value: the next output field still gets its own value.
        [Fact]
        public void OutputFieldWithoutValueLeavesTheNextFieldItsValue()
        {
            // Replace removes every <Value>%(Column.Name)</Value> element, which leaves the name
            // output with no value while City keeps its own.
            ProcessingClient client = new ProcessingClient(ProcessingClient.Class("TestInvoice",
                RevisionProcesses().Replace("<Value>%(Column.Name)</Value>", "")));

            Document document = CreatedDocument(client, "1001");

            Assert.Equal("Berlin (1001)", document.GetFieldValue("City"));
        }

        // A last process that can't be read is skipped; the processes before it still run.
        [Fact]
        public void UnreadableLastProcessLeavesTheOthers()
        {
            // The extra process with Type Unknown is placed just before the closing root tag, so
            // it is the last process in the list.
            ProcessingClient client = new ProcessingClient(ProcessingClient.Class("TestInvoice",
                RevisionProcesses().Replace("</RevisionProcesses>", "<Process Enabled=\"true\" Type=\"Unknown\"><Name>Other</Name></Process></RevisionProcesses>")));

            Document document = CreatedDocument(client, "1001");

            Assert.Equal("Acme", document.GetFieldValue("CustomerName"));
        }

        // The UI asks which processes use, set or verify a field.
        [Fact]
        public void FieldQueriesNameTheProcesses()
        {
            ProcessingClient client = CreateClient();
            // The service comes from the client's Unity container, so it sees the same class
            // configuration the documents use.
            var service = client.Container.Resolve<IFieldProcessingService>();

            // "testinvoice" and, below, "city" are lower case, so both class and field matching
            // ignore case.
            Assert.True(service.IsLookupField("testinvoice", "Customer", out IEnumerable<FieldProcessInfo> lookups));
            Assert.Equal("Customer lookup", Assert.Single(lookups).Name);
            Assert.True(Assert.Single(lookups).ShowIcons);
            Assert.True(service.IsOutputField("TestInvoice", "city", out IEnumerable<FieldProcessInfo> outputs));
            Assert.True(service.IsVerifiedField("TestInvoice", "Customer", out IEnumerable<FieldProcessInfo> verifications));
            Assert.Equal("Approved check", Assert.Single(verifications).Name);
            // Customer is the lookup's key but not one of its outputs; a class named Other has no
            // processes at all.
            Assert.False(service.IsOutputField("TestInvoice", "Customer", out outputs));
            Assert.False(service.IsLookupField("Other", "Customer", out lookups));
        }
    }
}
