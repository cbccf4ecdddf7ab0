using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// The Quick Fields server, reached through 003's HttpConnector at the API address kept in the
    /// option QuickFieldsServer/ServerAddress (the account page sets it after a successful test).
    /// </summary>
    public class QuickFieldsServerService : IProcessConfigurationService
    {
        private readonly IOptionsService optionsService;

        public QuickFieldsServerService(IOptionsService optionsService)
        {
            this.optionsService = optionsService;
        }

        public string Address
        {
            get { return optionsService.GetOption<string>("QuickFieldsServer", "ServerAddress") ?? string.Empty; }
        }

        /// <summary>
        /// True when the address answers with the server's root item.
        /// </summary>
        public async Task<bool> TestConnection(string address)
        {
            try
            {
                await new HttpConnector(new Uri(address)).GetRootItemAsync();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Task<IEnumerable<Session>> GetSessionsAsync()
        {
            return CreateConnector().GetSessionsAsync();
        }

        public Task<IEnumerable<DocumentClass>> GetSessionDocumentClassesAsync(Session session)
        {
            return CreateConnector().GetDocumentClassesBySessionAsync(session);
        }

        public HttpConnector CreateConnector()
        {
            if (string.IsNullOrEmpty(Address))
            {
                throw new InvalidOperationException("No Quick Fields server is configured.");
            }
            return new HttpConnector(new Uri(Address));
        }
    }
}
