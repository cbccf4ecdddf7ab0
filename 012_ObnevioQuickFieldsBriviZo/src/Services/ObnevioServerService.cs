/*
 * Adapts ObnevioServerServiceHelper to the repository service interface. Server and repository
 * listings run on the thread pool and report HTTP failures through the exception handler,
 * returning an empty list instead of failing. Template, field and tag lookups open a session from
 * the BriviZoManager, call the helper synchronously and wrap the finished result in a completed
 * task. The session is disposed before that task is returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Application;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.BriviZo.Properties;
using Obnevio.QuickFields.RepositoryAccess;
using Field = Obnevio.QuickFields.Connection.Models.Application.Field;

namespace Obnevio.QuickFields.BriviZo.Services
{
  public class ObnevioServerService : IDocumentRepositoryService
  {
    private readonly BriviZoManager lfConnManager;

    private ObnevioServerServiceHelper helper;

    public ObnevioServerService(IBriviZoManager lfConnManager)
    {
      this.lfConnManager = lfConnManager as BriviZoManager;
      this.helper = new ObnevioServerServiceHelper();
    }

    public Task<IEnumerable<string>> GetAllServersAsync()
    {
      return Task.Run(() =>
      {
        try
        {
          return helper.GetAllServersAsync();
        }
        catch (Exception e)
        {
          // Errors are caught inside the task, so the returned task completes with an empty list
          // rather than faulting.
          e.HandleHttpException();
          return new List<string>();
        }
      });
    }

    public Task<IEnumerable<string>> GetServerRepositories(string server)
    {
      return Task.Run(() =>
      {
        try
        {
          return helper.GetServerRepositories(server);
        }
        catch (Exception e)
        {
          e.HandleHttpException();
          return new List<string>();
        }
      });
    }

    public Task<Template> GetTemplateInfo(string connectionID, string template)
    {
      // GetConnection throws for an unknown ID here, before any task exists, so callers see the
      // exception directly rather than through the awaited task.
      using (RepositoryAccess.BriviZo lfConn = lfConnManager.GetConnection(connectionID))
      {
        return Task.FromResult(helper.GetTemplateInfo(connectionID, template, lfConn));
      }
    }

    public Task<Field> GetFieldInfo(string connectionID, string field)
    {
      using (RepositoryAccess.BriviZo lfConn = lfConnManager.GetConnection(connectionID))
      {
        return Task.FromResult(helper.GetFieldInfo(connectionID, field, lfConn));
      }
    }

    /// <summary>
    /// Same as the name-based lookup, but the helper finds the field by its numeric ID.
    /// </summary>
    public Task<Field> GetFieldInfo(string connectionID, int fieldId)
    {
      using (RepositoryAccess.BriviZo lfConn = lfConnManager.GetConnection(connectionID))
      {
        return Task.FromResult(helper.GetFieldInfo(connectionID, fieldId, lfConn));
      }
    }

    public Task<Tag> GetTagInfo(string connectionID, string tag)
    {
      using (RepositoryAccess.BriviZo lfConn = lfConnManager.GetConnection(connectionID))
      {
        return Task.FromResult(helper.GetTagInfo(connectionID, tag, lfConn));
      }
    }

    /// <summary>
    /// Needs no registered connection; the out values come straight from the helper.
    /// </summary>
    public bool SupportsLFDS(string serverName, bool useTls, out string lfdsAddress, out string lfdsRealm)
    {
      return helper.SupportsLFDS(serverName, useTls, out lfdsAddress, out lfdsRealm);
    }

    public void TestConnection(ConnectionStringParts connectionStringParts)
    {
      helper.TestConnection(connectionStringParts);
    }
  }
}
