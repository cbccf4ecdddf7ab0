/*
 * Keeps a local set of document classes in step with their server copies, with a publish status
 * for each. Three collections work together. The application objects and their statuses are
 * parallel lists that share one index, while the REST objects fetched from the server sit in a
 * dictionary keyed by class Id. Add fills all three, callers read or set statuses by index and
 * link newly created server objects with AddRestDocumentClass, and Rollback walks the lists to
 * undo failed creates and updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Exceptions;
using Obnevio.QuickFields.Connection.Models.Rest;
using AppDocumentClass = Obnevio.QuickFields.Connection.Models.Application.DocumentClass;

namespace SessionClient
{
    public class DocumentClassRepository : IRepository, IEnumerable<AppDocumentClass>
    {
        /// <summary>
        /// Insertion order defines the index used by every idx-based member, and
        /// documentClassStatuses must keep the same length and order.
        /// </summary>
        private List<AppDocumentClass> documentClasses;
        /// <summary>
        /// Only positive Ids are ever inserted: Add and AddRestDocumentClass both require it, so an
        /// Id of 0 or less is never a key.
        /// </summary>
        private Dictionary<int, DocumentClass> restDocumentClasses;
        private List<PublishStatus> documentClassStatuses;

        public int Count { get { return documentClasses.Count; } }

        public DocumentClassRepository()
        {
            documentClasses = new List<AppDocumentClass>();
            restDocumentClasses = new Dictionary<int, DocumentClass>();
            documentClassStatuses = new List<PublishStatus>();
        }

        public IEnumerator<AppDocumentClass> GetEnumerator()
        {
            return documentClasses.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(HttpConnector httpConnector, AppDocumentClass documentClass)
        {
            // The dictionary is the only duplicate check. A positive Id already resolved on the
            // server is ignored, while an Id of 0 or less, or one the server did not return, is
            // appended again on every call.
            if (!restDocumentClasses.ContainsKey(documentClass.Id))
            {
                // A non-positive Id skips the server lookup and is marked for creation.
                if (documentClass.Id > 0)
                {
                    DocumentClass restDocumentClass;
                    try
                    {
                        restDocumentClass = httpConnector.GetDocumentClass(documentClass.Convert());
                    }
                    catch (ConnectionFailedException)
                    {
                        restDocumentClass = null;
                    }
                    catch (AggregateException ex)
                    {
                        // The connector may wrap the failure in an AggregateException. Only a
                        // wrapped connection failure is absorbed, and any other aggregate is
                        // rethrown unchanged.
                        if (ex.InnerExceptions.Any(e => e is ConnectionFailedException))
                        {
                            restDocumentClass = null;
                        }
                        else
                        {
                            throw;
                        }
                    }
                    // A reply whose Id is 0 counts as not found.
                    if (restDocumentClass == null || restDocumentClass.Id == 0)
                    {
                        documentClassStatuses.Add(PublishStatus.ToBeCreated);
                    }
                    else
                    {
                        // The stored server copy keeps its own Id, version and dates but takes the
                        // local name and description.
                        restDocumentClass.Name = documentClass.Name;
                        restDocumentClass.Description = documentClass.Description;
                        restDocumentClasses.Add(documentClass.Id, restDocumentClass);
                        documentClassStatuses.Add(PublishStatus.ToBeUpdated);
                    }
                }
                else
                {
                    documentClassStatuses.Add(PublishStatus.ToBeCreated);
                }
                // The class and its status are appended in the same call, which keeps both lists
                // on the same index.
                documentClasses.Add(documentClass);
            }
        }

        /// <summary>
        /// Links a server object to the local entry at idx and copies its Id onto that entry. An
        /// idx outside 0..Count-1, or an Id of 0 or less, throws. An Id already stored leaves both
        /// the dictionary and the local Id unchanged.
        /// </summary>
        public void AddRestDocumentClass(DocumentClass restDocumentClass, int idx)
        {
            if (idx < 0 || documentClasses.Count <= idx)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (restDocumentClass.Id <= 0)
            {
                throw new Exception(Resource.InvalidId);
            }

            if (!restDocumentClasses.ContainsKey(restDocumentClass.Id))
            {
                restDocumentClasses.Add(restDocumentClass.Id, restDocumentClass);
                documentClasses[idx].Id = restDocumentClass.Id;
            }
        }

        public PublishStatus GetDocumentClassStatus(int idx)
        {
            if (idx >= 0 && documentClassStatuses.Count > idx)
            {
                return documentClassStatuses[idx];
            }
            throw new ArgumentOutOfRangeException();
        }

        public void SetDocumentClassStatus(int idx, PublishStatus status)
        {
            if (idx >= 0 && documentClassStatuses.Count > idx)
            {
                documentClassStatuses[idx] = status;
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        public AppDocumentClass GetDocumentClass(int idx)
        {
            if (idx >= 0 && documentClasses.Count > idx)
            {
                return documentClasses[idx];
            }

            return null;
        }

        /// <summary>
        /// This is a linear search that returns the first match. Ids of 0 or less return null
        /// without searching, so classes not yet on the server cannot be found this way.
        /// </summary>
        public AppDocumentClass GetDocumentClassById(int id)
        {
            if (id > 0)
            {
                foreach (var documentClass in documentClasses)
                {
                    if (documentClass.Id == id)
                    {
                        return documentClass;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Goes from index to the local class's Id and then to the dictionary. It returns null both
        /// for a bad index and for a class with no server copy.
        /// </summary>
        public DocumentClass GetRestDocumentClass(int idx)
        {
            var documentClass = GetDocumentClass(idx);
            if ((documentClass != null) && restDocumentClasses.ContainsKey(documentClass.Id))
            {
                return restDocumentClasses[documentClass.Id];
            }

            return null;
        }

        public DocumentClass GetRestDocumentClassById(int id)
        {
            if (restDocumentClasses.ContainsKey(id))
            {
                return restDocumentClasses[id];
            }

            return null;
        }

        /// <summary>
        /// Unlike GetDocumentClass, which returns null, this throws for an index outside the list.
        /// </summary>
        public int GetDocumentClassItemId(int idx)
        {
            if (0 <= idx && documentClasses.Count > idx)
            {
                return documentClasses[idx].Id;
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// The status is removed only if one exists at that index.
        /// </summary>
        public bool RemoveAt(int idx)
        {
            if (idx >= 0 && documentClasses.Count > idx)
            {
                // The dictionary entry for this Id is kept, so a later Add with the same Id is
                // ignored.
                documentClasses.RemoveAt(idx);
                if (documentClassStatuses.Count > idx)
                {
                    documentClassStatuses.RemoveAt(idx);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Undoes failed publish steps on the server and returns only the cleanups that themselves
        /// failed, so an empty list means nothing needed undoing or every undo succeeded. Entries
        /// without a server copy are skipped, but statusIndex advances for every entry to stay
        /// aligned with documentClassStatuses.
        /// </summary>
        public IList<PublishResult> Rollback(HttpConnector httpConnector)
        {
            List<PublishResult> cleanupResults = new List<PublishResult>();

            int statusIndex = 0;
            foreach (var documentClass in documentClasses)
            {
                if (restDocumentClasses.ContainsKey(documentClass.Id))
                {
                    var restDocumentClass = restDocumentClasses[documentClass.Id];

                    // A class whose create failed but which has a server object is deleted, and a
                    // false return from the delete is reported as CleanupFailed.
                    if (documentClassStatuses[statusIndex] == PublishStatus.CreateFailed)
                    {
                        if (!httpConnector.DeleteDocumentClass(restDocumentClass))
                        {
                            string message = string.Format(Resource.DeletingDocumentClassFailed, restDocumentClass.Name);
                            cleanupResults.Add(new PublishResult()
                            {
                                ObjectName = restDocumentClass.Name,
                                ObjectType = ObjectType.DocumentClass,
                                Status = PublishStatus.CleanupFailed,
                                Message = message,
                            });
                        }
                    }
                    else if (documentClassStatuses[statusIndex] == PublishStatus.UpdateFailed)
                    {
                        // On a failed update, each server version whose number equals the Version
                        // held by the stored REST object is posted again as a new version.
                        foreach (var version in httpConnector.GetDocumentClassVersions(restDocumentClass))
                        {
                            if (version.VersionNumber == restDocumentClass.Version)
                            {
                                // Clearing the Id means the posted version carries no existing
                                // version Id. Success is judged by a non-null reply with a
                                // non-zero Id.
                                version.Id = 0;
                                var createdVersion = httpConnector.PostDocumentClassVersion(restDocumentClass, version);
                                if (createdVersion == null || createdVersion.Id == 0)
                                {
                                    string message = string.Format(Resource.DeletingDocumentClassVersionFailed , restDocumentClass.Name);
                                    cleanupResults.Add(new PublishResult()
                                    {
                                        ObjectName = restDocumentClass.Name,
                                        ObjectType = ObjectType.DocumentClass,
                                        Status = PublishStatus.CleanupFailed,
                                        Message = message,
                                    });
                                }
                            }
                        }
                    }
                }
                statusIndex++;
            }

            return cleanupResults;
        }
    }
}
