using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;
using SessionClient;

namespace Obnevio.QuickFields.LegacyConverter
{
  /// <summary>
  /// Handles downloading and storing items from the Obnevio API.
  /// </summary>
  internal static class SessionDownloader
  {
    /// <summary>
    /// Creates a .qfsession file for the specified Session.
    /// </summary>
    public static string CreateSessionFile(HttpConnector connector, int sessionId, string suggestedFilename, IEnumerable<int> publishedDocumentClasses)
    {
      // Ids of zero or below are rejected before any request is made.
      if (sessionId <= 0)
        throw new Exception(Resource.InvalidSessionId);

      string sessionUri = connector.Address + "/sessions/" + sessionId;
      return CreateSessionFile(connector, sessionUri, suggestedFilename, publishedDocumentClasses);
    }

    /// <summary>
    /// Creates a .qfsession file for the specified Session.
    /// </summary>
    public static string CreateSessionFile(HttpConnector connector, string sessionUri, string suggestedFilename, IEnumerable<int> publishedDocumentClasses)
    {
      // Whitespace-only URIs are rejected with the same message as an invalid id.
      if (string.IsNullOrWhiteSpace(sessionUri))
      {
        throw new Exception(Resource.InvalidSessionId);
      }

      ItemData sessionData = null;
      List<string> documentClasses = new List<string>();
      List<SampleData> samples = new List<SampleData>();
      List<ScriptData> scripts = new List<ScriptData>();

      Session session = new Session();
      session.Uri = new Link() { HypermediaLink = sessionUri };
      session = connector.GetSession(session);

      // Limited access is only checked when publishedDocumentClasses is null; a non-null list
      // always yields false here. A null rights result counts as limited, and so does any rights
      // value other than FullAccess.
      var hasLimitedAccess = publishedDocumentClasses == null && connector.GetEffectiveRights(session) is var sessionRights && (sessionRights == null || sessionRights.Rights.ConvertStringToEnum<ObjectAccessRights>(StringComparison.InvariantCultureIgnoreCase) != ObjectAccessRights.FullAccess);
      var item = CacheManager.GetCacheItem(session);
      if (item.NeedsRefresh)
      {
        // Session data, samples and scripts are loaded only when the session cache item needs a
        // refresh; otherwise the lists stay empty and only document classes are rebuilt below.
        sessionData = LoadSessionData(connector, session);
        foreach (var qfs in connector.GetSamplesBySession(session))
        {
          // The parsed value is discarded; the call is kept only for any effect the conversion has
          // on an unrecognised item type.
          qfs.ItemType.ConvertStringToEnum<ItemType>(StringComparison.InvariantCultureIgnoreCase);

          var cacheItem = CacheManager.GetCacheItem(qfs, session.Id, ObjectType.Session);
          var sampleData = new SampleData(qfs);
          sampleData.SetParentId(session.Id);
          sampleData.CacheFile = cacheItem.Filename;
          samples.Add(sampleData);

          // The sample is recorded in the session either way; its cache file is rewritten only
          // when stale.
          if (cacheItem.NeedsRefresh)
          {
            CacheManager.CreateSampleCacheFile(connector, cacheItem.Filename, qfs, session);
          }
        }

        foreach (var script in connector.GetScriptsBySession(session))
        {
          var cacheItem = CacheManager.GetCacheItem(script, session.Id, ObjectType.Session);
          scripts.Add(new ScriptData(script) { CacheFile = cacheItem.Filename });

          if (cacheItem.NeedsRefresh)
          {
            CacheManager.CreateScriptCacheFile(connector, cacheItem.Filename, script, session);
          }
        }
      }

      // Collect the document classes of the session.
      var docClasses = new List<DocumentClass>();
      // Get the original order on obnevio side according to sortOrder
      string[] docClassOrder = session.DocumentClassOrder?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
      foreach (var dc in connector.GetDocumentClassesBySession(session))
      {
        docClasses.Add(dc);
      }

      // With no server order, classes keep the order in which the connector returned them.
      if (docClassOrder == null || docClassOrder.Length == 0)
      {
        int i = 1;
        foreach (var dc in docClasses)
        {
          try
          {
            // The last argument requests an access-rights check unless the class is in the
            // published list; a null list checks every class. The index is only incremented after
            // a successful call, so failed classes leave no gap in numbering.
            documentClasses.Add(CreateDocumentClassFile(connector, dc, i++, publishedDocumentClasses == null || !publishedDocumentClasses.Contains(dc.Id)));
          }
          catch
          {
            // Error creating document class, which is likely due to a problem with permissions for the
            // document class.
            // We ignore the exception and proceed to the next document class.
          }
        }
      }
      else
      {
        int i = 1;
        foreach (string docIDString in docClassOrder)
        {
          int docClassId = 0;
          if (int.TryParse(docIDString, out docClassId))
          {
            DocumentClass docClass = docClasses.FirstOrDefault(dc => dc.Id == docClassId);
            if (docClass == null)
            {
              continue;
            }

            try
            {
              // Classes are numbered in the server's DocumentClassOrder sequence, starting at 1;
              // ids that do not parse or are not among the session's classes are skipped without
              // using up an index.
              documentClasses.Add(CreateDocumentClassFile(connector, docClass, i++, publishedDocumentClasses == null || !publishedDocumentClasses.Contains(docClass.Id)));
            }
            catch
            {
              // Error creating document class, which is likely due to a problem with permissions for the
              // document class.
              // We ignore the exception and proceed to the next document class.
            }
          }
        }
      }

      // sessionData is non-null only when the session cache item needed a refresh, so this choice
      // between a full rebuild and an update follows the earlier NeedsRefresh check.
      if (sessionData != null)
      {
        // If the session needs a refresh, updates its information, document classes and samples.
        CacheManager.CreateSessionCacheFile(session, item.Filename, sessionData, documentClasses, samples, scripts, hasLimitedAccess);
      }
      else
      {
        // If the session does not need a refresh, update document classes reference only
        item.Filename = CacheManager.UpdateSessionXML(session, item.Filename, documentClasses, hasLimitedAccess);
      }

      // Return the file path of the session.
      return item.Filename;
    }

    /// <summary>
    /// Downloads the document class details.
    /// </summary>
    /// <exception cref="Exception"></exception>
    public static string CreateDocumentClassFile(HttpConnector connector, int documentClassId, int index, string suggestedFilename = null)
    {
      if (documentClassId <= 0)
      {
        throw new Exception(Resource.InvalidDocumentClassId);
      }

      string docClassUri = connector.Address + "/documentClasses/" + documentClassId;
      DocumentClass docClass = new DocumentClass();
      docClass.Uri = new Link() { HypermediaLink = docClassUri };
      docClass = connector.GetDocumentClass(docClass);
      // This overload always checks access rights, and suggestedFilename is not passed on.
      return CreateDocumentClassFile(connector, docClass, index, true);
    }

    private static string CreateDocumentClassFile(HttpConnector connector, DocumentClass docClass, int index, bool getAccessRights = true)
    {
      var needAccess = false;
      var item = CacheManager.GetCacheItem(docClass);
      if (getAccessRights)
      {
        var docClassRights = connector.GetEffectiveRights(docClass);
        if (docClassRights == null ||
          docClassRights.Rights.ConvertStringToEnum<ObjectAccessRights>(StringComparison.InvariantCultureIgnoreCase) != ObjectAccessRights.FullAccess)
        {
          needAccess = true;
        }
      }
      if (item.NeedsRefresh)
      {
        ItemData docClassData = LoadDocumentClassData(connector, item.Filename, docClass);

        List<SampleData> samples = new List<SampleData>();
        foreach (var qfs in connector.GetSamplesByDocumentClass(docClass))
        {
          qfs.ItemType.ConvertStringToEnum<ItemType>(StringComparison.InvariantCultureIgnoreCase);

          LocalCacheItem cacheItem = CacheManager.GetCacheItem(qfs, docClass.Id, ObjectType.DocumentClass);
          SampleData sampleData = new SampleData(qfs);
          sampleData.SetParentId(docClass.Id);
          sampleData.CacheFile = cacheItem.Filename;
          samples.Add(sampleData);

          if (cacheItem.NeedsRefresh)
          {
            CacheManager.CreateSampleCacheFile(connector, cacheItem.Filename, qfs, docClass);
          }
        }

        // Samples are ordered by ascending page number before the document class file is written;
        // equal page numbers compare as 0, and List.Sort is not stable, so their relative order is
        // not guaranteed.
        samples.Sort(new Comparison<SampleData>((page1, page2) => page1.GetPageNumber() < page2.GetPageNumber() ? -1 :
          (page1.GetPageNumber() > page2.GetPageNumber() ? 1 : 0)));

        CacheManager.CreateDocumentClassCacheFile(docClass, item.Filename, docClassData, samples, needAccess, index);
      }
      else
      {
        // An up-to-date cache keeps its samples and index, and only the access flag is written
        // back through UpdateDocumentClassXML.
        item.Filename = CacheManager.UpdateDocumentClassXML(docClass, item.Filename, needAccess);
      }

      return item.Filename;
    }

    internal static ItemData LoadDocumentClassData(HttpConnector connector, string filename, DocumentClass docClass)
    {
      ItemData docClassData = new ItemData(ItemType.DocumentClass);
      var metadataLookup = new Dictionary<string, Metadata>();

      var data = connector.GetDocumentClassData(docClass);

      // Get metadata
      foreach (var m in DocumentClassMetadataManager.GetMetadataList())
      {
        var metadata = connector.GetDocumentClassMetadata(docClass, m.Value);
        // Dictionary.Add throws if two metadata entries share the same key; unlike the session
        // version, null metadata values are stored here.
        metadataLookup.Add(m.Value, metadata);
      }

      docClassData.SetId(docClass.Id);
      docClassData.SetName(docClass.Name);
      docClassData.SetData(data);
      docClassData.SetMetadata(metadataLookup);

      return docClassData;
    }

    internal static ItemData LoadSessionData(HttpConnector connector, Session session)
    {
      ItemData sessionData = new ItemData(ItemType.Session);
      Dictionary<string, Metadata> metadataLookup = new Dictionary<string, Metadata>();

      string data = connector.GetSessionData(session);

      // get metadta
      foreach (var metadataKey in SessionMetadataManager.GetMetadataList())
      {
        Metadata metadata = connector.GetSessionMetadata(session, metadataKey.Value);
        // Metadata with a null value is left out of the session lookup.
        if (metadata.Value != null)
          metadataLookup.Add(metadataKey.Value, metadata);
      }

      sessionData.SetId(session.Id);
      sessionData.SetName(session.Name);
      sessionData.SetData(data);
      sessionData.SetMetadata(metadataLookup);

      return sessionData;
    }
  }
}
